/*
 * Loads the items that belong to the configured payment methods, each with its own id, a name and
 * the id of its parent method. CarregaItemFormaPagamentos binds one parameter per code from
 * Program.AppConfiguration.FormaPagamentos, plus the company, and picks the table by Sistema.
 * ReadAllAsync then maps each row by position. Errors are not caught and reach the caller.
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
    public class FormaPagamentoItem
    {
        public int Id { get; set; }
        public string Nome { get; set; }
        public int IdFormaPagamento { get; set; }

        public FormaPagamentoItem()
        {

        }

        public FormaPagamentoItem(int id, string nome, int idFormaPagamento)
        {
            Id = id;
            Nome = nome;
            IdFormaPagamento = idFormaPagamento;
        }

        public async Task<IEnumerable<FormaPagamentoItem>> CarregaItemFormaPagamentos()
        {
            using (Conn conn = new Conn())
            using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
            {
                // Expands the code list the same way as the payment-method loader: 2,5 becomes
                // @fp0 and @fp1 inside the IN list, each value trimmed.
                var codigos = (Convert.ToString(Program.AppConfiguration.FormaPagamentos) ?? "").Split(',');
                var parametros = new List<string>();
                for (int i = 0; i < codigos.Length; i++)
                {
                    parametros.Add("@fp" + i);
                    cmdFb.Parameters.AddWithValue("@fp" + i, codigos[i].Trim());
                }

                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {
                    // This layout has no sub-items, so each payment method is its own single
                    // item, with itself as the parent method.
                    cmdFb.CommandText = "SELECT FIN_ID,FIN_NOME,FIN_ID as IDFORMAPAGAMENTO FROM TB_FINALIZADORAS WHERE FIN_ID IN (" + string.Join(",", parametros) + ") ORDER BY FIN_ID";
                }
                else
                {
                    // Rows are limited to the configured company and sorted by FINCODIG, so items
                    // of the same payment method come out together.
                    cmdFb.CommandText = "SELECT FIIITEM,FIIDESCR,FIICODIG FROM PDVFII WHERE EMP_CODIGO = @empresa and FINCODIG IN (" + string.Join(",", parametros) + ") ORDER BY FINCODIG";
                }

                cmdFb.CommandType = System.Data.CommandType.Text;
                cmdFb.Connection = conn.fbConnection;
                // @empresa is added for both query shapes, but only the PDVFII query refers to it.
                cmdFb.Parameters.AddWithValue("@empresa", Program.AppConfiguration.Empresa);
                conn.fbConnection.Open();

                using (var reader = await cmdFb.ExecuteReaderAsync())
                {
                    return await ReadAllAsync(reader);
                }
            }
        }

        private async Task<List<FormaPagamentoItem>> ReadAllAsync(System.Data.Common.DbDataReader reader)
        {
            var FormaPagamentosItem = new List<FormaPagamentoItem>();

            using (reader)
            {
                while (await reader.ReadAsync())
                {
                    // Position 2 is the parent method id: FIN_ID again for Sistema 1 or 3, and
                    // FIICODIG otherwise.
                    var id = await reader.GetFieldValueAsync<int>(0);
                    var nome = await reader.GetFieldValueAsync<string>(1);
                    var idFormaPagamento = await reader.GetFieldValueAsync<int>(2);

                    FormaPagamentosItem.Add(new FormaPagamentoItem(id, nome, idFormaPagamento));
                }
            }

            return FormaPagamentosItem;
        }
    }
}
