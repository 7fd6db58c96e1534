namespace VELVAVIK.Setup.Bootstrapper.Core.VelvavikFileTransferService {
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="VelvavikFileTransferService.IFileTransferService")]
    public interface IFileTransferService {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadBackup", ReplyAction="http://tempuri.org/IFileTransferService/UploadBackupResponse")]
        bool UploadBackup(System.IO.Stream dataStream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadBackup", ReplyAction="http://tempuri.org/IFileTransferService/UploadBackupResponse")]
        System.Threading.Tasks.Task<bool> UploadBackupAsync(System.IO.Stream dataStream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadBackup", ReplyAction="http://tempuri.org/IFileTransferService/DownloadBackupResponse")]
        System.IO.Stream DownloadBackup(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadBackup", ReplyAction="http://tempuri.org/IFileTransferService/DownloadBackupResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> DownloadBackupAsync(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteBackup", ReplyAction="http://tempuri.org/IFileTransferService/DeleteBackupResponse")]
        void DeleteBackup(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteBackup", ReplyAction="http://tempuri.org/IFileTransferService/DeleteBackupResponse")]
        System.Threading.Tasks.Task DeleteBackupAsync(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableBackups", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableBackupsResponse")]
        System.IO.FileInfo[] GetAvailableBackups();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableBackups", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableBackupsResponse")]
        System.Threading.Tasks.Task<System.IO.FileInfo[]> GetAvailableBackupsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadServerBackup", ReplyAction="http://tempuri.org/IFileTransferService/DownloadServerBackupResponse")]
        System.IO.Stream DownloadServerBackup(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadServerBackup", ReplyAction="http://tempuri.org/IFileTransferService/DownloadServerBackupResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> DownloadServerBackupAsync(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteServerBackup", ReplyAction="http://tempuri.org/IFileTransferService/DeleteServerBackupResponse")]
        void DeleteServerBackup(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteServerBackup", ReplyAction="http://tempuri.org/IFileTransferService/DeleteServerBackupResponse")]
        System.Threading.Tasks.Task DeleteServerBackupAsync(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableServerBackups", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableServerBackupsResponse")]
        VelvavikFileInfo[] GetAvailableServerBackups();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableServerBackups", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableServerBackupsResponse")]
        System.Threading.Tasks.Task<VelvavikFileInfo[]> GetAvailableServerBackupsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadScript", ReplyAction="http://tempuri.org/IFileTransferService/UploadScriptResponse")]
        bool UploadScript(System.IO.Stream dataStream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadScript", ReplyAction="http://tempuri.org/IFileTransferService/UploadScriptResponse")]
        System.Threading.Tasks.Task<bool> UploadScriptAsync(System.IO.Stream dataStream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadScript", ReplyAction="http://tempuri.org/IFileTransferService/DownloadScriptResponse")]
        System.IO.Stream DownloadScript(System.IO.FileInfo script);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadScript", ReplyAction="http://tempuri.org/IFileTransferService/DownloadScriptResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> DownloadScriptAsync(System.IO.FileInfo script);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableScripts", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableScriptsResponse")]
        System.IO.FileInfo[] GetAvailableScripts();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableScripts", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableScriptsResponse")]
        System.Threading.Tasks.Task<System.IO.FileInfo[]> GetAvailableScriptsAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/ScriptExecuted", ReplyAction="http://tempuri.org/IFileTransferService/ScriptExecutedResponse")]
        void ScriptExecuted(string name, System.Guid skriptID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/ScriptExecuted", ReplyAction="http://tempuri.org/IFileTransferService/ScriptExecutedResponse")]
        System.Threading.Tasks.Task ScriptExecutedAsync(string name, System.Guid skriptID);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetScriptsForAllAnwender", ReplyAction="http://tempuri.org/IFileTransferService/GetScriptsForAllAnwenderResponse")]
        VelvavikSkript[] GetScriptsForAllAnwender();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetScriptsForAllAnwender", ReplyAction="http://tempuri.org/IFileTransferService/GetScriptsForAllAnwenderResponse")]
        System.Threading.Tasks.Task<VelvavikSkript[]> GetScriptsForAllAnwenderAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteScript", ReplyAction="http://tempuri.org/IFileTransferService/DeleteScriptResponse")]
        void DeleteScript(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteScript", ReplyAction="http://tempuri.org/IFileTransferService/DeleteScriptResponse")]
        System.Threading.Tasks.Task DeleteScriptAsync(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadAnwenderFile", ReplyAction="http://tempuri.org/IFileTransferService/UploadAnwenderFileResponse")]
        bool UploadAnwenderFile(System.IO.Stream fileStream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadAnwenderFile", ReplyAction="http://tempuri.org/IFileTransferService/UploadAnwenderFileResponse")]
        System.Threading.Tasks.Task<bool> UploadAnwenderFileAsync(System.IO.Stream fileStream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadAnwenderFile", ReplyAction="http://tempuri.org/IFileTransferService/DownloadAnwenderFileResponse")]
        System.IO.Stream DownloadAnwenderFile(System.IO.FileInfo file, string hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadAnwenderFile", ReplyAction="http://tempuri.org/IFileTransferService/DownloadAnwenderFileResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> DownloadAnwenderFileAsync(System.IO.FileInfo file, string hash);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableAnwenderFiles", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableAnwenderFilesResponse")]
        VelvavikFileInfo[] GetAvailableAnwenderFiles(int anwendernummer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableAnwenderFiles", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableAnwenderFilesResponse")]
        System.Threading.Tasks.Task<VelvavikFileInfo[]> GetAvailableAnwenderFilesAsync(int anwendernummer);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteAnwenderFile", ReplyAction="http://tempuri.org/IFileTransferService/DeleteAnwenderFileResponse")]
        void DeleteAnwenderFile(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteAnwenderFile", ReplyAction="http://tempuri.org/IFileTransferService/DeleteAnwenderFileResponse")]
        System.Threading.Tasks.Task DeleteAnwenderFileAsync(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAnwenderFileHash", ReplyAction="http://tempuri.org/IFileTransferService/GetAnwenderFileHashResponse")]
        string GetAnwenderFileHash(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAnwenderFileHash", ReplyAction="http://tempuri.org/IFileTransferService/GetAnwenderFileHashResponse")]
        System.Threading.Tasks.Task<string> GetAnwenderFileHashAsync(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadFile", ReplyAction="http://tempuri.org/IFileTransferService/UploadFileResponse")]
        bool UploadFile(System.IO.Stream fileStream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/UploadFile", ReplyAction="http://tempuri.org/IFileTransferService/UploadFileResponse")]
        System.Threading.Tasks.Task<bool> UploadFileAsync(System.IO.Stream fileStream);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadFile", ReplyAction="http://tempuri.org/IFileTransferService/DownloadFileResponse")]
        System.IO.Stream DownloadFile(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DownloadFile", ReplyAction="http://tempuri.org/IFileTransferService/DownloadFileResponse")]
        System.Threading.Tasks.Task<System.IO.Stream> DownloadFileAsync(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableFiles", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableFilesResponse")]
        System.IO.FileInfo[] GetAvailableFiles();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/GetAvailableFiles", ReplyAction="http://tempuri.org/IFileTransferService/GetAvailableFilesResponse")]
        System.Threading.Tasks.Task<System.IO.FileInfo[]> GetAvailableFilesAsync();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteFile", ReplyAction="http://tempuri.org/IFileTransferService/DeleteFileResponse")]
        void DeleteFile(System.IO.FileInfo file);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IFileTransferService/DeleteFile", ReplyAction="http://tempuri.org/IFileTransferService/DeleteFileResponse")]
        System.Threading.Tasks.Task DeleteFileAsync(System.IO.FileInfo file);
    }
}
