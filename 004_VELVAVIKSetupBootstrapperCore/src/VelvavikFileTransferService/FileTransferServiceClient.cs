namespace VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService {
    
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="VelvavikFileInfo")]
    [System.SerializableAttribute()]
    public partial class VelvavikFileInfo : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="VelvavikSkript")]
    [System.SerializableAttribute()]
    public partial class VelvavikSkript : object, System.Runtime.Serialization.IExtensibleDataObject {
        
        [System.NonSerializedAttribute()]
        private System.Runtime.Serialization.ExtensionDataObject extensionDataField;
        
        public System.Runtime.Serialization.ExtensionDataObject ExtensionData {
            get {
                return this.extensionDataField;
            }
            set {
                this.extensionDataField = value;
            }
        }
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class FileTransferServiceClient : System.ServiceModel.ClientBase<VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService.IFileTransferService>, VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService.IFileTransferService {
        
        public FileTransferServiceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        public bool UploadBackup(System.IO.Stream dataStream) {
            return base.Channel.UploadBackup(dataStream);
        }
        
        public System.Threading.Tasks.Task<bool> UploadBackupAsync(System.IO.Stream dataStream) {
            return base.Channel.UploadBackupAsync(dataStream);
        }
        
        public System.IO.Stream DownloadBackup(System.IO.FileInfo file) {
            return base.Channel.DownloadBackup(file);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadBackupAsync(System.IO.FileInfo file) {
            return base.Channel.DownloadBackupAsync(file);
        }
        
        public void DeleteBackup(System.IO.FileInfo file) {
            base.Channel.DeleteBackup(file);
        }
        
        public System.Threading.Tasks.Task DeleteBackupAsync(System.IO.FileInfo file) {
            return base.Channel.DeleteBackupAsync(file);
        }
        
        public System.IO.FileInfo[] GetAvailableBackups() {
            return base.Channel.GetAvailableBackups();
        }
        
        public System.Threading.Tasks.Task<System.IO.FileInfo[]> GetAvailableBackupsAsync() {
            return base.Channel.GetAvailableBackupsAsync();
        }
        
        public System.IO.Stream DownloadServerBackup(System.IO.FileInfo file) {
            return base.Channel.DownloadServerBackup(file);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadServerBackupAsync(System.IO.FileInfo file) {
            return base.Channel.DownloadServerBackupAsync(file);
        }
        
        public void DeleteServerBackup(System.IO.FileInfo file) {
            base.Channel.DeleteServerBackup(file);
        }
        
        public System.Threading.Tasks.Task DeleteServerBackupAsync(System.IO.FileInfo file) {
            return base.Channel.DeleteServerBackupAsync(file);
        }
        
        public VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService.VelvavikFileInfo[] GetAvailableServerBackups() {
            return base.Channel.GetAvailableServerBackups();
        }
        
        public System.Threading.Tasks.Task<VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService.VelvavikFileInfo[]> GetAvailableServerBackupsAsync() {
            return base.Channel.GetAvailableServerBackupsAsync();
        }
        
        public bool UploadScript(System.IO.Stream dataStream) {
            return base.Channel.UploadScript(dataStream);
        }
        
        public System.Threading.Tasks.Task<bool> UploadScriptAsync(System.IO.Stream dataStream) {
            return base.Channel.UploadScriptAsync(dataStream);
        }
        
        public System.IO.Stream DownloadScript(System.IO.FileInfo script) {
            return base.Channel.DownloadScript(script);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadScriptAsync(System.IO.FileInfo script) {
            return base.Channel.DownloadScriptAsync(script);
        }
        
        public System.IO.FileInfo[] GetAvailableScripts() {
            return base.Channel.GetAvailableScripts();
        }
        
        public System.Threading.Tasks.Task<System.IO.FileInfo[]> GetAvailableScriptsAsync() {
            return base.Channel.GetAvailableScriptsAsync();
        }
        
        public void ScriptExecuted(string name, System.Guid skriptID) {
            base.Channel.ScriptExecuted(name, skriptID);
        }
        
        public System.Threading.Tasks.Task ScriptExecutedAsync(string name, System.Guid skriptID) {
            return base.Channel.ScriptExecutedAsync(name, skriptID);
        }
        
        public VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService.VelvavikSkript[] GetScriptsForAllAnwender() {
            return base.Channel.GetScriptsForAllAnwender();
        }
        
        public System.Threading.Tasks.Task<VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService.VelvavikSkript[]> GetScriptsForAllAnwenderAsync() {
            return base.Channel.GetScriptsForAllAnwenderAsync();
        }
        
        public void DeleteScript(System.IO.FileInfo file) {
            base.Channel.DeleteScript(file);
        }
        
        public System.Threading.Tasks.Task DeleteScriptAsync(System.IO.FileInfo file) {
            return base.Channel.DeleteScriptAsync(file);
        }
        
        public bool UploadAnwenderFile(System.IO.Stream fileStream) {
            return base.Channel.UploadAnwenderFile(fileStream);
        }
        
        public System.Threading.Tasks.Task<bool> UploadAnwenderFileAsync(System.IO.Stream fileStream) {
            return base.Channel.UploadAnwenderFileAsync(fileStream);
        }
        
        public System.IO.Stream DownloadAnwenderFile(System.IO.FileInfo file, string hash) {
            return base.Channel.DownloadAnwenderFile(file, hash);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadAnwenderFileAsync(System.IO.FileInfo file, string hash) {
            return base.Channel.DownloadAnwenderFileAsync(file, hash);
        }
        
        public VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService.VelvavikFileInfo[] GetAvailableAnwenderFiles(int anwendernummer) {
            return base.Channel.GetAvailableAnwenderFiles(anwendernummer);
        }
        
        public System.Threading.Tasks.Task<VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService.VelvavikFileInfo[]> GetAvailableAnwenderFilesAsync(int anwendernummer) {
            return base.Channel.GetAvailableAnwenderFilesAsync(anwendernummer);
        }
        
        public void DeleteAnwenderFile(System.IO.FileInfo file) {
            base.Channel.DeleteAnwenderFile(file);
        }
        
        public System.Threading.Tasks.Task DeleteAnwenderFileAsync(System.IO.FileInfo file) {
            return base.Channel.DeleteAnwenderFileAsync(file);
        }
        
        public string GetAnwenderFileHash(System.IO.FileInfo file) {
            return base.Channel.GetAnwenderFileHash(file);
        }
        
        public System.Threading.Tasks.Task<string> GetAnwenderFileHashAsync(System.IO.FileInfo file) {
            return base.Channel.GetAnwenderFileHashAsync(file);
        }
        
        public bool UploadFile(System.IO.Stream fileStream) {
            return base.Channel.UploadFile(fileStream);
        }
        
        public System.Threading.Tasks.Task<bool> UploadFileAsync(System.IO.Stream fileStream) {
            return base.Channel.UploadFileAsync(fileStream);
        }
        
        public System.IO.Stream DownloadFile(System.IO.FileInfo file) {
            return base.Channel.DownloadFile(file);
        }
        
        public System.Threading.Tasks.Task<System.IO.Stream> DownloadFileAsync(System.IO.FileInfo file) {
            return base.Channel.DownloadFileAsync(file);
        }
        
        public System.IO.FileInfo[] GetAvailableFiles() {
            return base.Channel.GetAvailableFiles();
        }
        
        public System.Threading.Tasks.Task<System.IO.FileInfo[]> GetAvailableFilesAsync() {
            return base.Channel.GetAvailableFilesAsync();
        }
        
        public void DeleteFile(System.IO.FileInfo file) {
            base.Channel.DeleteFile(file);
        }
        
        public System.Threading.Tasks.Task DeleteFileAsync(System.IO.FileInfo file) {
            return base.Channel.DeleteFileAsync(file);
        }
    }
}
