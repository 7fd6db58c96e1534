/*
 * Wraps a SqlServer for the welcome page's list. DisplayName appends " (empfohlen)" while
 * Recommended is set, and the Recommended setter also raises DisplayName's change so bound labels
 * refresh. The server is fixed by the constructor, which rejects null.
 */
using System;
using VELVAVIK.Framework.WPF;
using VELVAVIK.Setup.Sql.WPF.Service;

namespace VELVAVIK.Setup.Sql.WPF.ViewObject
{
  public class SqlServerVO : ObservableObject
  {
    private SqlServer _server;

    /// <summary>
    /// Computed on every read. For example, a server named X shows as "X (empfohlen)" once marked
    /// recommended.
    /// </summary>
    public string DisplayName => this.Server.DisplayName + (this.Recommended ? " (empfohlen)" : "");

    public SqlServer Server
    {
      get => this._server;
      private set
      {
        if (this._server == value)
          return;
        this._server = value;
        this.RaisePropertyChanged(nameof (Server));
      }
    }

    private bool _recommended;

    public bool Recommended
    {
      get => this._recommended;
      set
      {
        if (this._recommended == value)
          return;
        this._recommended = value;
        this.RaisePropertyChanged(nameof (Recommended));
        this.RaisePropertyChanged("DisplayName");
      }
    }

    public SqlServerVO(SqlServer server) => this.Server = server != null ? server : throw new ArgumentNullException(nameof (server));
  }
}
