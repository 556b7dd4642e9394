namespace ConsoleCore;

/// <summary>
/// The service's settings, read from the AppConfiguration section of appsettings.json.
/// </summary>
public class AppConfiguration
{
    /// <summary>Local address the web host listens on.</summary>
    public string Endereco { get; set; } = "";
    /// <summary>Connection string of the point-of-sale Firebird database.</summary>
    public string StringConexao { get; set; } = "";
    /// <summary>SQLite file of the local request store, relative to the program's folder.</summary>
    public string ArquivoSQLite { get; set; } = "";
    /// <summary>1 and 3 use the TB_* tables, 2 and 4 the others.</summary>
    public int Sistema { get; set; }
    public int QtdComandas { get; set; }
    public int Empresa { get; set; }
    public int CategoriaAdicionais { get; set; }
    public string? PesquisaPorCodigo { get; set; }
    public string? CapturaComanda { get; set; }
    public string? HabilitaQrCode { get; set; }
    public string? HabilitaSubcategoria { get; set; }
    public string? AgrupaImpressao { get; set; }
    /// <summary>Comma-separated payment method codes, e.g. "1,4".</summary>
    public string? FormaPagamentos { get; set; }
    public string[]? Ambientes { get; set; }
    public CoreApi.Models.Impressora[]? Impressoras { get; set; }
}
