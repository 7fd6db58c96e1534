/*
 * Describes a status bar's state: a saving indicator with validation messages, a loading indicator
 * with tooltip, visibility, and an extension object.
 */
namespace VELVAVIK.Framework.WPF.Controls
{
    public enum SavingStatusVisualization
    {
        /// <summary>
        /// None is the zero default, so a new saving status starts without any state.
        /// </summary>
        None = 0,
        Saving,
        Saved,
        ValidationError
    }
    
    public interface IStatusBarContainer
    {
        SavingStatusVisualization SavingStatus { get; set; }
        
        string SavingStatusValidationMessages { get; set; }
        
        bool ShowLoadingVisualization { get; set; }
        
        string LoadingVisualizationToolTip { get; set; }
        
        bool ShowStatusBar { get; set; }

        StatusBarContainerExtension StatusBarContainerExtension { get; }
    }
}
