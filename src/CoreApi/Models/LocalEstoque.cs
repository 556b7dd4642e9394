/*
 * Loads the stock locations of the configured company. CarregaLocalEstoque writes a timestamped
 * log line, then queries EMPRESAS_LOC_ESTOQUE by Program.AppConfiguration.Empresa, ordered by
 * code. ReadAllAsync maps each row to an id and a name. Errors are not caught and reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Threading.Tasks;
using CoreApi.Connector;
using ConsoleCore;
using FirebirdSql.Data.FirebirdClient;

namespace CoreApi.Models
{
    public class LocalEstoque
    {
        public int Id { get; set; }
        public string Nome { get; set; }

        public LocalEstoque()
        {

        }

        public LocalEstoque(int id, string nome)
        {
            Id = id;
            Nome = nome;
        }

        public async Task<IEnumerable<LocalEstoque>> CarregaLocalEstoque()
        {
            // The log line uses a day/month/year timestamp down to milliseconds and is tagged with
            // the method name for tracing.
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " [CarregaLocalEstoque] Carregando local de estoque");
            using (Conn conn = new Conn())
            using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
            {
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {
                    cmdFb.CommandText = "";
                }
                else
                {
                    cmdFb.CommandText = "SELECT CODILE,DESCRILE FROM EMPRESAS_LOC_ESTOQUE WHERE EMP_CODIGO=@EMP ORDER BY CODILE";
                }

                cmdFb.CommandType = System.Data.CommandType.Text;
                cmdFb.Connection = conn.fbConnection;
                // Parameters are cleared before the company id is bound, so the command carries
                // only @emp.
                cmdFb.Parameters.Clear();
                cmdFb.Parameters.AddWithValue("@emp", Program.AppConfiguration.Empresa);
                conn.fbConnection.Open();

                using (var reader = await cmdFb.ExecuteReaderAsync())
                {
                    return await ReadAllAsync(reader);
                }
            }
        }

        private async Task<List<LocalEstoque>> ReadAllAsync(System.Data.Common.DbDataReader reader)
        {
            var localEstoques = new List<LocalEstoque>();

            using (reader)
            {
                while (await reader.ReadAsync())
                {
                    // Column 0 is read as the location code and column 1 as its description, so
                    // the select list must keep this order.
                    var id = await reader.GetFieldValueAsync<int>(0);
                    var nome = await reader.GetFieldValueAsync<string>(1);

                    localEstoques.Add(new LocalEstoque(id, nome));
                }
            }
            return localEstoques;
        }
    }
}
