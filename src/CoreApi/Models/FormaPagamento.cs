/*
 * Loads the payment methods whose codes are listed, comma-separated, in
 * Program.AppConfiguration.FormaPagamentos. CarregaFormaPagamentos turns each code into its own
 * command parameter and chooses the table by Sistema. It then hands the open reader to
 * ReadAllAsync, which maps each row to an id and a name. Errors are not caught here and reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;
using CoreApi.Connector;
using ConsoleCore;
using FirebirdSql.Data.FirebirdClient;

namespace CoreApi.Models
{
    public class FormaPagamento
    {
        public int Id { get; set; }
        public string Nome { get; set; }

        public FormaPagamento()
        {

        }
        public FormaPagamento(int id, string nome)
        {
            Id = id;
            Nome = nome;
        }

        public async Task<IEnumerable<FormaPagamento>> CarregaFormaPagamentos()
        {
            using (Conn conn = new Conn())
            using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
            {
                // A code list of 1, 4,7 gives @fp0=1, @fp1=4, @fp2=7 and the clause IN
                // (@fp0,@fp1,@fp2). Values are trimmed and sent as strings. An empty or missing
                // list still yields one parameter holding an empty string.
                var codigos = (Convert.ToString(Program.AppConfiguration.FormaPagamentos) ?? "").Split(',');
                var parametros = new List<string>();
                for (int i = 0; i < codigos.Length; i++)
                {
                    parametros.Add("@fp" + i);
                    cmdFb.Parameters.AddWithValue("@fp" + i, codigos[i].Trim());
                }

                // Sistema 1 or 3 reads TB_FINALIZADORAS, and any other value reads PDVFIN. Both
                // return the id and then the name, ordered by id.
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {
                    cmdFb.CommandText = "SELECT FIN_ID,FIN_NOME FROM TB_FINALIZADORAS WHERE FIN_ID IN (" + string.Join(",", parametros) + ") ORDER BY FIN_ID";
                }
                else
                {
                    cmdFb.CommandText = "SELECT FINCODIG,FINNOME FROM PDVFIN WHERE FINCODIG IN (" + string.Join(",", parametros) + ") ORDER BY FINCODIG";
                }

                cmdFb.CommandType = System.Data.CommandType.Text;
                cmdFb.Connection = conn.fbConnection;
                conn.fbConnection.Open();

                using (var reader = await cmdFb.ExecuteReaderAsync())
                {
                    return await ReadAllAsync(reader);
                }
            }
        }

        private async Task<List<FormaPagamento>> ReadAllAsync(System.Data.Common.DbDataReader reader)
        {
            var FormaPagamentos = new List<FormaPagamento>();

            using (reader)
            {
                while (await reader.ReadAsync())
                {
                    // Columns are read by position, so both select lists must keep the id first
                    // and the name second.
                    var id = await reader.GetFieldValueAsync<int>(0);
                    var nome = await reader.GetFieldValueAsync<string>(1);

                    FormaPagamentos.Add(new FormaPagamento(id, nome));
                }
            }

            return FormaPagamentos;
        }
    }
}
