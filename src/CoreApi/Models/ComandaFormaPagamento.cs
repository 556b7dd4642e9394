/*
 * Saves, deletes and reads the payment lines attached to a comanda in a Firebird database.
 * Program.AppConfiguration.Sistema picks the table: values 1 and 3 use TB_PVENDA_DAVPED_FIN, and
 * any other value uses COMANDA_FIN. Each public method opens its own Conn, builds one FbCommand
 * and sets the text and parameters before it opens the connection. Both objects are disposed when
 * the using blocks end. The insert methods let the database assign the sequence column, and
 * ReadAllAsync turns rows of the matching layout back into instances.
 */
using CoreApi.Connector;
using FirebirdSql.Data.FirebirdClient;
using System.ComponentModel.DataAnnotations;
using System.Data;

namespace CoreApi.Models
{
    public class ComandaFormaPagamento
    {

        public int IdComanda { get; set; }
        /// <summary>
        /// Position of the line in the table. The insert methods never write it, because the SQL
        /// computes it.
        /// </summary>
        public int Ordem { get; set; }
        public int IdFormaPagamento { get; set; }
        public int IdItemFormaPagamento { get; set; }
        public decimal Valor { get; set; }

        public string Documento { get; set; }
        
        public ComandaFormaPagamento()
        {

        }


        /// <summary>
        /// ReadAllAsync uses this constructor to build each row from columns 0 to 5 in this order.
        /// </summary>
        public ComandaFormaPagamento( int idComanda, int ordem, int idFormaPagamento, int idItemFormaPagamento, decimal valor, string documento)
        {           
            IdComanda = idComanda;
            Ordem = ordem;
            IdFormaPagamento = idFormaPagamento;
            IdItemFormaPagamento = idItemFormaPagamento;
            Valor = valor;
            Documento = documento;
        } 

        /// <summary>
        /// Inserir forma de pagamento na comanda cabecalho.
        /// </summary>
        public async Task InsereFormasPagamentoComanda(ComandaFormaPagamento comandaFormaPagamento)
        {
            // Inserts one line from the argument. The instance this method is called on is not
            // read.
            using (var conn = new Conn())
            using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
            {
            
                // The sequence value is the maximum over the whole table plus one, not per
                // comanda. With a table maximum of 41 the new row gets 42, and an empty table
                // gives coalesce(null,0)+1 = 1.
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    cmdFb.CommandText = "insert into TB_PVENDA_DAVPED_FIN (pre_id,nr_seq_item,fin_id,fin_valor,itf_id) VALUES (@id,(select coalesce(max(nr_seq_item),0)+1 from TB_PVENDA_DAVPED_FIN),@idfinalizadora,@valor,@idItem); ";
                else
                    cmdFb.CommandText = "insert into COMANDA_FIN (cmd_id,movincr,fincodig,fin_valor,fiiitem,fin_documento) VALUES (@id,(select coalesce(max(movincr),0)+1 from COMANDA_FIN),@idfinalizadora,@valor,@idItem,@documento); ";

                cmdFb.CommandType = CommandType.Text;
                cmdFb.Connection = conn.fbConnection;
                cmdFb.Parameters.AddWithValue("@id", comandaFormaPagamento.IdComanda);
                cmdFb.Parameters.AddWithValue("@idfinalizadora", comandaFormaPagamento.IdFormaPagamento);
                cmdFb.Parameters.AddWithValue("@valor", comandaFormaPagamento.Valor);

                // In Sistema 1 and 3 the item id is fixed at 1 and the document is empty. The
                // argument's IdItemFormaPagamento and Documento are ignored there, and that
                // table's insert has no document column.
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {
                    cmdFb.Parameters.AddWithValue("@idItem", 1);
                    cmdFb.Parameters.AddWithValue("@documento","");
                }
                else
                {
                    cmdFb.Parameters.AddWithValue("@idItem", comandaFormaPagamento.IdItemFormaPagamento);
                    cmdFb.Parameters.AddWithValue("@documento", comandaFormaPagamento.Documento);                    
                }
                // The connection opens only after the command is fully prepared. The awaited
                // execution finishes before the using blocks dispose anything.
                conn.fbConnection.Open();
                await cmdFb.ExecuteNonQueryAsync();

            }
        }



        /// <summary>
        /// Inserir forma de pagamento na comanda cabecalho.
        /// </summary>
        public async Task InsereTodasFormasPagamentoComanda(ComandaFormaPagamento[] ComandaFormaPagamentos)
        {
            // Inserts each element over one connection and one command, one statement per element
            // in array order. An empty array opens the connection and executes nothing, and a null
            // array throws when the loop starts.
            using (var conn = new Conn())
            using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
            {
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    cmdFb.CommandText = "insert into TB_PVENDA_DAVPED_FIN (pre_id,nr_seq_item,fin_id,fin_valor,itf_id) VALUES (@id,(select coalesce(max(nr_seq_item),0)+1 from TB_PVENDA_DAVPED_FIN),@idfinalizadora,@valor,@idItem); ";
                else
                    cmdFb.CommandText = "insert into COMANDA_FIN (cmd_id,movincr,fincodig,fin_valor,fiiitem,fin_documento) VALUES (@id,(select coalesce(max(movincr),0)+1 from COMANDA_FIN),@idfinalizadora,@valor,@idItem,@documento); ";


                cmdFb.CommandType = CommandType.Text;
                cmdFb.Connection = conn.fbConnection;

                // The parameters are declared once with explicit Firebird types. Only their values
                // change per element, so every iteration reuses the same command text.
                cmdFb.Parameters.Add("@id", FbDbType.Integer);
                cmdFb.Parameters.Add("@idfinalizadora", FbDbType.Integer);
                cmdFb.Parameters.Add("@valor", FbDbType.Numeric);

                cmdFb.Parameters.Add("@idItem", FbDbType.Integer);
                cmdFb.Parameters.Add("@documento", FbDbType.VarChar);


                conn.fbConnection.Open();

                // The max-plus-one subquery runs again on each execution, so every element gets
                // its sequence value at the moment it is inserted.
                foreach (var x in ComandaFormaPagamentos)
                {

                    cmdFb.Parameters["@id"].Value = x.IdComanda;
                    cmdFb.Parameters["@idfinalizadora"].Value = x.IdFormaPagamento;
                    cmdFb.Parameters["@valor"].Value = x.Valor;
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.Parameters["@idItem"].Value = 1;
                        cmdFb.Parameters["@documento"].Value = "";
                    }
                    else
                    {
                        cmdFb.Parameters["@idItem"].Value = x.IdItemFormaPagamento;
                        cmdFb.Parameters["@documento"].Value = x.Documento;                        
                    }

                    await cmdFb.ExecuteNonQueryAsync();

                }



            }

        }
        

        /// <summary>
        /// Deletes every payment line whose comanda id matches, in the table chosen by Sistema. An
        /// id with no lines deletes nothing.
        /// </summary>
        public async Task ExcluiTodasFormasPagamentoComanda(int id)
        {
            using (var conn = new Conn())
            using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
            {

                if(Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                        cmdFb.CommandText = "DELETE FROM TB_PVENDA_DAVPED_FIN WHERE pre_id = @id; ";                    
                    else
                        cmdFb.CommandText = "DELETE FROM COMANDA_FIN WHERE cmd_id = @id; ";
                cmdFb.CommandType = CommandType.Text;
                cmdFb.Connection = conn.fbConnection;
                cmdFb.Parameters.AddWithValue("@id", id);

                conn.fbConnection.Open();
                await cmdFb.ExecuteNonQueryAsync();

            }
        }

        /// <summary>
        /// Reads all rows into instances, expecting the columns in order: comanda id, order,
        /// payment method, item, value, document. The using block disposes the reader the caller
        /// passed in, even when reading throws.
        /// </summary>
        private async Task<List<ComandaFormaPagamento>> ReadAllAsync(
       System.Data.Common.DbDataReader reader)
        {
            var ComandaFormasPagamento = new List<ComandaFormaPagamento>();
            using (reader)
            {
                while (await reader.ReadAsync())
                {

                     // In Sistema 1 and 3 the value column is read as a double and converted to
                     // decimal, so 12.5 becomes 12.5m. In the other layout it is read directly as
                     // decimal. Column 5 is read as a string in both layouts.
                     if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        ComandaFormasPagamento.Add(new ComandaFormaPagamento(
                            idComanda: await reader.GetFieldValueAsync<int>(0),
                            ordem: await reader.GetFieldValueAsync<int>(1),
                            idFormaPagamento: await reader.GetFieldValueAsync<int>(2),
                            idItemFormaPagamento: await reader.GetFieldValueAsync<int>(3),
                            valor: System.Convert.ToDecimal(await reader.GetFieldValueAsync<double>(4)),
                            documento: await reader.GetFieldValueAsync<string>(5)
                        ));
                    }
                    else
                    {
                        ComandaFormasPagamento.Add(new ComandaFormaPagamento(
                            idComanda: await reader.GetFieldValueAsync<int>(0),
                            ordem: await reader.GetFieldValueAsync<int>(1),
                            idFormaPagamento: await reader.GetFieldValueAsync<int>(2),
                            idItemFormaPagamento: await reader.GetFieldValueAsync<int>(3),
                            valor: await reader.GetFieldValueAsync<decimal>(4),
                            documento: await reader.GetFieldValueAsync<string>(5)
                        ));
                    }                        
                }
            }

            return ComandaFormasPagamento;
        }

    }
}
