using System;

namespace VELVAVIK.Setup.Bootstrapper.Core
{
    /// <summary>
    /// Installiert ein geplantes Bundle.
    /// </summary>
    public interface IInstaller
    {
        bool IsBusy { get; }

        bool IsCompleted { get; }

        event EventHandler<InstallCompletedEventArgs> InstallCompleted;

        void Install();
    }

    /// <summary>
    /// Meldet den Fortschritt beim Herunterladen bzw. Vorbereiten der Pakete.
    /// </summary>
    public interface ICacheProgress
    {
        event EventHandler<CacheProgressChangedEventArgs> CacheProgressChanged;
    }

    /// <summary>
    /// Meldet den Fortschritt der Installation.
    /// </summary>
    public interface IInstallProgress
    {
        event EventHandler<InstallProgressChangedEventArgs> InstallProgressChanged;
    }

    public interface IInstallCancelable
    {
        /// <summary>
        /// Fordert den Abbruch an; true, wenn nichts mehr läuft.
        /// </summary>
        bool Cancel();
    }

    /// <summary>
    /// Empfängt die Meldungen des Windows Installers.
    /// </summary>
    public interface IMsiMessageReceptive
    {
        event EventHandler<MsiInfoReceivedEventArgs> MsiInfoReceived;

        event EventHandler<MsiWarningReceivedEventArgs> MsiWarningReceived;
    }

    /// <summary>
    /// Meldet den Beginn eines Rollbacks.
    /// </summary>
    public interface INotifyRollback
    {
        bool IsRollback { get; }

        event EventHandler<RollbackEventArgs> Rollback;
    }
}
