using FirebirdSql.Data.FirebirdClient;

namespace CoreApi.Connector;

/// <summary>
/// A connection to the point-of-sale Firebird database, made from the StringConexao setting.
/// Callers open it; disposing the Conn closes it.
/// </summary>
public class Conn : IDisposable
{
    public FbConnection fbConnection { get; }

    public Conn()
    {
        fbConnection = new FbConnection(Program.AppConfiguration.StringConexao);
    }

    public void Dispose()
    {
        fbConnection.Dispose();
    }
}
