/*
 * Loads the app's settings object. CarregaConfig picks one of two SQL queries by
 * Program.AppConfiguration.Sistema: the company id and name come from the database, and other
 * configured values are echoed back as literal columns. ReadAllAsync turns the result into a
 * Config, adding environments, printers and flags copied straight from AppConfiguration. Both
 * methods rely on the same column order, positions 0 to 7, so they must change together. Any
 * failure while loading yields null rather than an exception.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CoreApi.Connector;
using ConsoleCore;
using FirebirdSql.Data.FirebirdClient;

namespace CoreApi.Models
{
    public class Config
    {
        public Config()
        {

        }
        /// <summary>
        /// Argument order follows the column order read in ReadAllAsync, then the values taken
        /// directly from AppConfiguration.
        /// </summary>
        public Config(int qtdComandas, int idEmpresa, string nomeEmpresa, int sistema, string flagCategorias, string pesquisaPorCodigo, int categoriaAdicionais, string capturaComanda, string[] ambientes, Impressora[] impressoras, string habilitaQrCode, string habilitaSubcategoria, string agrupaImpressao)
        {
            QtdComandas = qtdComandas;
            IdEmpresa = idEmpresa;
            NomeEmpresa = nomeEmpresa;
            Sistema = sistema;
            FlagCategorias = flagCategorias;
            PesquisaPorCodigo = pesquisaPorCodigo;
            CategoriaAdicionais = categoriaAdicionais;
            CapturaComanda = capturaComanda;
            Ambientes = ambientes;
            Impressoras = impressoras;
            HabilitaQrCode = habilitaQrCode;
            HabilitaSubcategoria = habilitaSubcategoria;
            AgrupaImpressao = agrupaImpressao;
        }

        public int QtdComandas { get; set; }
        public string NomeEmpresa { get; set; }
        public int IdEmpresa { get; set; }
        public int Sistema { get; set; }

        public string FlagCategorias { get; set; }

        public string PesquisaPorCodigo { get; set; }

        public int CategoriaAdicionais { get; set; }

        public string CapturaComanda { get; set; }

        public string[] Ambientes { get; set; }

        public Impressora[] Impressoras { get; set; }
        public string HabilitaQrCode { get; set; }
        public string HabilitaSubcategoria { get; set; }
        public string AgrupaImpressao { get; set; }

        public async Task<Config> CarregaConfig()
        {
            try
            {
                using (Conn conn = new Conn())
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    // Single quotes are doubled because these values are pasted inside SQL string
                    // literals, so a setting of ab'c appears as 'ab''c' in the query text. A
                    // missing value ends up as an empty literal ''.
                    var pesquisaPorCodigo = Convert.ToString(Program.AppConfiguration.PesquisaPorCodigo)?.Replace("'", "''");
                    var capturaComanda = Convert.ToString(Program.AppConfiguration.CapturaComanda)?.Replace("'", "''");

                    // Sistema 1 or 3 reads TB_UNIDADE, and flagcategorias is 'S' only when some
                    // product group has gru_app='S'. Any other Sistema reads CONF_VDA with
                    // EMPRESAS and always reports 'S'.
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "SELECT " + Program.AppConfiguration.QtdComandas.ToString() + " as QTD_COMANDA , UNI_ID, UNI_NOME, " + Program.AppConfiguration.Sistema.ToString() + " as SISTEMA, case when exists (select first 1 gru_id from tb_produtos_grupo where gru_app='S') then 'S' else 'N' end as flagcategorias, '" + pesquisaPorCodigo + "' as PesquisaPorCodigo, " + Program.AppConfiguration.CategoriaAdicionais.ToString() + " as CategoriaAdicionais ,'" + capturaComanda + "' as CapturaComanda  FROM TB_UNIDADE WHERE UNI_ID = @emp";
                    }
                    else
                    {
                        // Every CONF_VDA row is combined with the matching company row, and
                        // ReadAllAsync keeps only the last one read.
                        cmdFb.CommandText = "SELECT C.QTD_COMANDA_AUTOSERV, E.emp_codigo, E.emp_fantasia, " + Program.AppConfiguration.Sistema.ToString() + " as SISTEMA, 'S' as flagcategorias, '" + pesquisaPorCodigo + "' as PesquisaPorCodigo, " + Program.AppConfiguration.CategoriaAdicionais.ToString() + " as CategoriaAdicionais ,'" + capturaComanda + "' as CapturaComanda  FROM CONF_VDA C , EMPRESAS E WHERE E.emp_codigo = @emp";
                    }

                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.AddWithValue("@emp", Program.AppConfiguration.Empresa);

                    conn.fbConnection.Open();

                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        return await ReadAllAsync(reader);
                    }
                }
            }
            catch
            {
                // Every exception, including connection and query errors, becomes null, so callers
                // check for null instead of catching.
                return null;
            }
        }

        /// <summary>
        /// Builds a new Config for each row, so with several rows the last one wins. With no rows,
        /// the parameterless Config comes back with zero and null fields.
        /// </summary>
        private async Task<Config> ReadAllAsync(System.Data.Common.DbDataReader reader)
        {
            Config config = new Config();
            using (reader)
            {

                while (await reader.ReadAsync())
                {
                    // NULL columns map to 0 for numbers and to an empty string for text.
                    var QtdComanda = (await reader.IsDBNullAsync(0)) ? 0 : await reader.GetFieldValueAsync<int>(0);
                    var IdEmpresa = (await reader.IsDBNullAsync(1)) ? 0 : await reader.GetFieldValueAsync<int>(1);
                    var NomeEmpresa = (await reader.IsDBNullAsync(2)) ? "" : await reader.GetFieldValueAsync<string>(2);
                    var Sistema = (await reader.IsDBNullAsync(3)) ? 0 : await reader.GetFieldValueAsync<int>(3);
                    var flagCategorias = (await reader.IsDBNullAsync(4)) ? "" : await reader.GetFieldValueAsync<string>(4);
                    var pesquisaPorCodigo = (await reader.IsDBNullAsync(5)) ? "" : await reader.GetFieldValueAsync<string>(5);
                    var categoriaAdicionais = (await reader.IsDBNullAsync(6)) ? 0 : await reader.GetFieldValueAsync<int>(6);
                    var capturaComanda = (await reader.IsDBNullAsync(7)) ? "" : await reader.GetFieldValueAsync<string>(7);
                    // Missing Ambientes become an empty array, and missing QR code, subcategory
                    // and print-grouping flags default to N. Impressoras is passed through as is
                    // and may be null.
                    config = new Config(QtdComanda, IdEmpresa, NomeEmpresa, Sistema, flagCategorias, pesquisaPorCodigo, categoriaAdicionais, capturaComanda, Program.AppConfiguration.Ambientes == null ? new string[0] : Program.AppConfiguration.Ambientes, Program.AppConfiguration.Impressoras,
                    Program.AppConfiguration.HabilitaQrCode == null ? "N" : Program.AppConfiguration.HabilitaQrCode,
                    Program.AppConfiguration.HabilitaSubcategoria == null ? "N" : Program.AppConfiguration.HabilitaSubcategoria,
                    Program.AppConfiguration.AgrupaImpressao == null ? "N" : Program.AppConfiguration.AgrupaImpressao);

                }
            }

            return config;
        }
    }
}
