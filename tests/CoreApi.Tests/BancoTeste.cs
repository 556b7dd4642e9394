global using ConsoleCore;
using CoreApi.Connector;
using CoreApi.Data;
using CoreApi.Models;
using FirebirdSql.Data.FirebirdClient;
using Microsoft.Extensions.Configuration;
using Xunit;

// The tests share Program.AppConfiguration and one database, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CoreApi.Tests;

/// <summary>
/// Loads the settings and prepares the request store as Program.Main does, then empties every
/// table of the Firebird database, so that each test sees only the rows it makes.
/// </summary>
public abstract class BancoTeste
{
    private static readonly string[] Tabelas =
    {
        "TB_UNIDADE", "TB_PRODUTOS", "TB_PRODUTOS_GRUPO", "TB_FINALIZADORAS", "TB_PVENDA_DAVPED",
        "TB_PVENDA_DAVPED_ITENS", "TB_PVENDA_DAVPED_FIN", "CONF_VDA", "EMPRESAS", "PDVFIN", "PDVFII",
        "EMPRESAS_LOC_ESTOQUE", "EMPRESAS_LOC_EST_GRU", "GRUPOS", "SUBGRUPO", "PRODUTOS",
        "PRODUTOS_LOJAS", "COD_BARR", "CMD_PROD_NVENDA", "VENDEDORES", "COMANDA_CAB",
        "COMANDA_ITENS", "COMANDA_FIN", "RES_PULSEIRAS",
    };

    protected BancoTeste()
    {
        Program.CarregaConfiguracao(new ConfigurationBuilder()
            .AddJsonFile(Path.Combine(AppContext.BaseDirectory, "appsettings.json")).Build());
        foreach (var tabela in Tabelas)
            Executa("DELETE FROM " + tabela);
    }

    protected static void Sistema(int sistema) => Program.AppConfiguration.Sistema = sistema;

    /// <summary>Runs a statement whose values are bound to @p0, @p1, ... in order.</summary>
    protected static void Executa(string sql, params object?[] valores)
    {
        using var conn = new Conn();
        using var cmd = Comando(conn, sql, valores);
        cmd.ExecuteNonQuery();
    }

    private static FbCommand Comando(Conn conn, string sql, object?[] valores)
    {
        conn.fbConnection.Open();
        var cmd = new FbCommand(sql, conn.fbConnection);
        for (int i = 0; i < valores.Length; i++)
            cmd.Parameters.AddWithValue("@p" + i, valores[i] ?? DBNull.Value);
        return cmd;
    }

    /// <summary>Every row, its columns joined by a space and rows by "; "; NULL shows as "null"
    /// and dates as yyyy-MM-dd.</summary>
    protected static string Linhas(string sql, params object?[] valores)
    {
        using var conn = new Conn();
        using var cmd = Comando(conn, sql, valores);
        using var reader = cmd.ExecuteReader();
        var linhas = new List<string>();
        while (reader.Read())
        {
            var colunas = new List<string>();
            for (int i = 0; i < reader.FieldCount; i++)
                colunas.Add(reader.GetValue(i) switch
                {
                    DBNull => "null",
                    DateTime d => d.ToString("yyyy-MM-dd"),
                    var v => Convert.ToString(v, System.Globalization.CultureInfo.InvariantCulture)!,
                });
            linhas.Add(string.Join(" ", colunas));
        }
        return string.Join("; ", linhas);
    }

    protected static async Task<Requisicoes?> Requisicao(long id)
    {
        using var context = new SQLiteDbContext();
        return await context.Requisicoes.FindAsync(id);
    }
}
