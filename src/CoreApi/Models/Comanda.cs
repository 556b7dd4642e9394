/*
 * Maps the Comanda model onto Firebird rows and back, choosing between two table layouts by
 * Program.AppConfiguration.Sistema: values 1 and 3 use TB_PVENDA_DAVPED and its item table, other
 * values use COMANDA_CAB and comanda_itens, and a few methods use one fixed table whatever the
 * setting. Each database method opens its own Conn, builds an FbCommand with named parameters,
 * opens the connection and runs the statement. Only GravaComanda and TransferirComanda begin an
 * FbTransaction, and they pass it to ComandaItens together with the items. Requisicoes rows in an
 * SQLiteDbContext link several calls: TravaComandaById can create a row with Executada "N",
 * GravaComanda marks it "S" and stores its outcome so a repeated call returns that outcome without
 * writing again, and DestravaComanda deletes a row that was never executed. The Carrega methods
 * all pass their readers to ReadAllAsync, so every one of their queries must return the same
 * thirteen columns in the same order.
 */
using CoreApi.Connector;
using CoreApi.Data;
using FirebirdSql.Data.FirebirdClient;
using Newtonsoft.Json;
using System.Data;

namespace CoreApi.Models
{
    /// <summary>
    /// Row model shared by both layouts. The Carrega methods fill it through the thirteen-argument
    /// constructor, and the write methods read its properties as command parameters. IdRequisicao
    /// is not set by that constructor and is read only by GravaComanda.
    /// </summary>
    public class Comanda
    {
        /// <summary>
        /// Leaves every property at its default, so Id is 0, IdRequisicao is 0 and the strings are
        /// null until the caller sets them.
        /// </summary>
        public Comanda()
        {
        }
        /// <summary>
        /// The argument order is the column order of the Carrega queries, which is what lets
        /// ReadAllAsync pass reader columns 0 to 12 straight through. In the Sistema 1 or 3 queries
        /// the last two columns are literal zeros, so IdComandaPai and NumeroComandaPai are always
        /// 0 for that layout.
        /// </summary>
        public Comanda(int id, int numero, DateTime data, int idAtendente, int idCliente, float subTotal, float desconto, float total, string cancelado, string status, string travada, int idComandaPai, int numeroComandaPai)
        {
            Id = id;
            Numero = numero;
            Data = data;
            IdAtendente = idAtendente;
            IdCliente = idCliente;
            SubTotal = subTotal;
            Desconto = desconto;
            Total = total;
            Cancelado = cancelado;
            Status = status;
            Travada = travada;
            IdComandaPai = idComandaPai;
            NumeroComandaPai = numeroComandaPai;
        }
        public int Id { get; set; }
        public int Numero { get; set; }
        public DateTime Data { get; set; }
        public int IdAtendente { get; set; }
        public int IdCliente { get; set; }
        /// <summary>
        /// Money values are kept as float. ReadAllAsync narrows double or decimal columns into
        /// these properties, and the write methods bind them back as float parameters.
        /// </summary>
        public float SubTotal { get; set; }
        public float Desconto { get; set; }
        public float Total { get; set; }
        /// <summary>
        /// Cancelado, Status and Travada hold flag_c, flag_p and flag_usu, or pre_flag_c,
        /// pre_flag_p and pre_md5 in the other layout. ReadAllAsync stores "" rather than null when
        /// the column is null.
        /// </summary>
        public string Cancelado { get; set; }
        public string Status { get; set; }
        public string Travada { get; set; }
        /// <summary>
        /// Key of a Requisicoes row in the SQLite context. GravaComanda returns false without
        /// writing anything to Firebird when no row has this key.
        /// </summary>
        public long IdRequisicao { get; set; }
        /// <summary>
        /// Value of cmd_id_ref. When GravaComanda runs with Sistema 2, a value of 0 is written as a
        /// database null.
        /// </summary>
        public int IdComandaPai { get; set; }
        /// <summary>
        /// numero of the header that cmd_id_ref points to, taken from the self-join in the Carrega
        /// queries. It is 0 when there is no such header.
        /// </summary>
        public int NumeroComandaPai { get; set; }
        /// <summary>
        /// Inserts one COMANDA_CAB header from the comanda argument, without checking Sistema. When
        /// comanda.Id is 0, the id is computed inside the INSERT as the current highest cmd_id plus
        /// one: a highest id of 41 gives 42, and an empty table gives 1 because coalesce turns the
        /// null maximum into 0. Status goes into flag_p and Travada into flag_usu.
        /// </summary>
        public async Task InsereComandaOffLine(Comanda comanda)
        {
            using (Conn conn = new Conn())
            {
                using (FbCommand? cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText = "INSERT into COMANDA_CAB" +
                                        " (cmd_id,numero,data,vdd_codigo,cli_codigo,subtotal,desconto,valor_total,flag_c,flag_p,flag_usu)" +
                                        " VALUES " +
                                        "(" + (comanda.Id.Equals(0) ? "(select coalesce(max(cmd_id),0)+1 from comanda_cab)" : "@id") + ",@numero,@data,@idatendente,@idcliente,@subtotal,@desconto,@total,@cancelado,@status,@travada);" +
                                        " ";

                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    // The @id parameter is added only when the SQL text above contains the @id
                    // placeholder. Both tests on comanda.Id keep the text and the parameter list
                    // in step.
                    if (!comanda.Id.Equals(0))
                    {
                        cmdFb.Parameters.AddWithValue("@id", comanda.Id);
                    }
                    cmdFb.Parameters.AddWithValue("@numero", comanda.Numero);
                    cmdFb.Parameters.AddWithValue("@data", comanda.Data);
                    cmdFb.Parameters.AddWithValue("@idatendente", comanda.IdAtendente);
                    cmdFb.Parameters.AddWithValue("@idcliente", comanda.IdCliente);
                    cmdFb.Parameters.AddWithValue("@subtotal", comanda.SubTotal);
                    cmdFb.Parameters.AddWithValue("@desconto", comanda.Desconto);
                    cmdFb.Parameters.AddWithValue("@total", comanda.Total);
                    cmdFb.Parameters.AddWithValue("@cancelado", comanda.Cancelado);
                    cmdFb.Parameters.AddWithValue("@status", comanda.Status);
                    cmdFb.Parameters.AddWithValue("@travada", comanda.Travada);
                    conn.fbConnection.Open();
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Saves the items and refreshes the header total for one comanda, guarded by its
        /// Requisicoes row. If comanda.IdRequisicao has no row, it returns false before touching
        /// Firebird. If the row already has Executada "S", it returns the stored Retorno. Otherwise
        /// it inserts the items through ComandaItens.InsereTodosItensComanda, sets the header
        /// subtotal and total to one value, commits, and stores Retorno true. On an FbException it
        /// rolls back and stores Retorno false. Exceptions of other types are not caught here.
        /// </summary>
        public async Task<Boolean> GravaComanda(Comanda comanda, ComandaItens[] comandaItens)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Iniciando Gravação Comanda ... ");
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Comanda:" + JsonConvert.SerializeObject(comanda));
            await using var context = new SQLiteDbContext();
            // FindAsync looks up the row by primary key. A request id with no stored row leads to
            // the false return in the else branch below.
            Requisicoes requisicao = await context.Requisicoes.FindAsync(comanda.IdRequisicao);
            if (requisicao != null)
            {
                // An executed request returns its earlier result, so a repeated call with the same
                // IdRequisicao does not insert the same items a second time.
                if (requisicao.Executada.Equals("S"))
                {
                    Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Comanda Número [" + comanda.Numero.ToString() + "] já executada anteriormente Requisição [" + comanda.IdRequisicao.ToString() + "]");
                    return requisicao.Retorno;
                }
            }
            else
            {
                Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Comanda Número [" + comanda.Numero.ToString() + "] sem numero de requisição não gravou ");
                return false;
            }
            // Executada is set before the Firebird work but is only saved by the SaveChangesAsync
            // in the success branch or in the FbException branch. Both branches save it, so after
            // either outcome the request counts as executed.
            requisicao.Executada = "S";
            using (Conn conn = new Conn())
            {
                // The connection has to be open before BeginTransaction can start a transaction on
                // it.
                conn.fbConnection.Open();
                using (FbTransaction ft = conn.fbConnection.BeginTransaction())
                {
                    using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                    {
                        try
                        {
                            cmdFb.CommandType = CommandType.Text;
                            cmdFb.Connection = conn.fbConnection;
                            cmdFb.Transaction = ft;
                            cmdFb.Parameters.Clear();
                            // @id is bound once and used both by the Sistema 4 sum query and by
                            // the UPDATE below, because Parameters is not cleared between the two
                            // statements.
                            cmdFb.Parameters.AddWithValue("@id", comanda.Id);

                            ComandaItens ci = new ComandaItens();
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Iniciando Gravação dos Itens Comanda Número[" + comanda.Numero.ToString() + "] - ID[" + comanda.Id.ToString() + "]");
                            // The items are written first and ft is passed along with them. The
                            // Sistema 4 sum below then reads comanda_itens on the same
                            // transaction, after those writes.
                            await ci.InsereTodosItensComanda(comandaItens, ft);
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Finalizou Gravação dos Itens Comanda Número[" + comanda.Numero.ToString() + "] - ID[" + comanda.Id.ToString() + "]");

                            // By default the header receives the SubTotal sent by the caller. Only
                            // Sistema 4 replaces it with a total computed from the stored items.
                            float subtotal = comanda.SubTotal;

                            // Sistema 4 falls into the final else below, so the sum computed here
                            // is written to COMANDA_CAB.
                            if (Program.AppConfiguration.Sistema.Equals(4))
                            {
                                // Sums valor_total over the comanda's items, leaving out items
                                // whose flag_c is '*'. A null flag_c counts as included, and
                                // coalesce turns "no matching items" into 0. Example: items of
                                // 10.00 and 5.50 plus a '*' item of 3.00 give 15.50.
                                cmdFb.CommandText = "select coalesce(sum(valor_total),0) from comanda_itens where cmd_id = @id and ((flag_c<>'*') or (flag_c is null)) ;";
                                // The scalar is unboxed as decimal and then narrowed to float to
                                // match the float properties of this class.
                                decimal aux = (decimal)await cmdFb.ExecuteScalarAsync();
                                subtotal = (float)aux;
                            }

                            // All three texts write @subtotal to both the subtotal column and the
                            // total column, and Desconto takes no part in this update.
                            if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                            {
                                cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED set pre_sub_total = @subtotal, pre_vlr_total = @subtotal WHERE pre_id = @id; ";
                            }
                            else if (Program.AppConfiguration.Sistema.Equals(2))
                            {
                                // Only Sistema 2 also writes cmd_id_ref. That is why @cmdIdRef is
                                // added under the same condition further down: the other texts
                                // have no @cmdIdRef placeholder.
                                cmdFb.CommandText = "UPDATE COMANDA_CAB set subtotal = @subtotal, valor_total = @subtotal, cmd_id_ref = @cmdIdRef  WHERE cmd_id = @id; ";
                            }
                            else
                            {
                                cmdFb.CommandText = "UPDATE COMANDA_CAB set subtotal = @subtotal, valor_total = @subtotal WHERE cmd_id = @id; ";
                            }
                            cmdFb.Parameters.AddWithValue("@subtotal", subtotal);
                            if (Program.AppConfiguration.Sistema.Equals(2))
                            {
                                // The parameter is declared as Integer before its value is set, so
                                // it still has a type when the value is DBNull. An IdComandaPai of
                                // 0 is stored as null, not as a reference to id 0.
                                cmdFb.Parameters.Add("@cmdIdRef", FbDbType.Integer);
                                if (comanda.IdComandaPai == 0)
                                {
                                    cmdFb.Parameters["@cmdIdRef"].Value = DBNull.Value;
                                }
                                else
                                {
                                    cmdFb.Parameters["@cmdIdRef"].Value = comanda.IdComandaPai;
                                }
                            }
                            await cmdFb.ExecuteNonQueryAsync();
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Atualizou Comanda Número[" + comanda.Numero.ToString() + "] - ID[" + comanda.Id.ToString() + "] - Valor[" + subtotal.ToString() + "]");
                            // The commit happens before the SQLite save, so the request is
                            // recorded as successful only after Firebird has accepted the item
                            // writes and the header update.
                            ft.Commit();
                            requisicao.Retorno = true;
                            context.Update(requisicao);
                            await context.SaveChangesAsync();
                            await context.DisposeAsync();
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Finalizou Gravação da Comanda Número[" + comanda.Numero.ToString() + "] - ID[" + comanda.Id.ToString() + "]");
                            return true;
                        }
                        catch (FbException erro)
                        {
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Falha ao gravar comanda " + JsonConvert.SerializeObject(comanda));
                            Console.Error.WriteLine(erro);
                            // Rollback discards everything done on ft, including the header
                            // update.
                            ft.Rollback();
                            // The failure is stored as this request's Retorno. A later call with
                            // the same IdRequisicao then returns false from the early check
                            // instead of trying again.
                            requisicao.Retorno = false;
                            context.Update(requisicao);
                            await context.SaveChangesAsync();
                            await context.DisposeAsync();
                            return false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Deletes a header only when it has no items. The NOT EXISTS subquery makes the DELETE
        /// affect no rows if even one item row references the id, so calling this on a comanda that
        /// has items leaves it in place. Sistema decides which header table and item table are
        /// checked. The count of affected rows is discarded, so the caller cannot tell whether
        /// anything was removed.
        /// </summary>
        public async Task ExcluiComanda(int id)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Excluindo Comanda ID[" + id.ToString() + "] vazia ");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "DELETE FROM TB_PVENDA_DAVPED where pre_id = @id and not exists (select first 1 * from TB_PVENDA_DAVPED_ITENS where pre_id = @id);  ";
                    }
                    else
                    {
                        cmdFb.CommandText = "DELETE FROM COMANDA_CAB WHERE cmd_id = @id and not exists (select first 1 * from comanda_itens where cmd_id = @id); ";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", id);
                    conn.fbConnection.Open();
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }

        }
        /// <summary>
        /// Writes a marker derived from the attendant into a header, creating the header first when
        /// comanda.Id is 0. With an existing id it runs an UPDATE and returns the number of rows
        /// updated. With Id 0 it INSERTs a new header with zero money fields and an id of the
        /// current maximum plus one, and returns that new id through RETURNING. The marker is "USU"
        /// plus the attendant id padded to two digits for Sistema 1 or 3, and the plain attendant
        /// id for other values.
        /// </summary>
        public async Task<Int32> TravaComanda(Comanda comanda)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Travando Comanda Número[" + comanda.Numero.ToString() + "]");
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Comanda: " + JsonConvert.SerializeObject(comanda));
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.Parameters.Clear();
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        // The new TB_PVENDA_DAVPED row gets pre_tpo_dav_pedido 'C' and both flags
                        // 'N'. These are exactly the values the Sistema 1 or 3 queries filter on,
                        // so CarregaComanda and ComandaIdPeloNumero can find the new header.
                        if (comanda.Id.Equals(0))
                        {
                            cmdFb.CommandText = "INSERT INTO TB_PVENDA_DAVPED(pre_id, pre_nr_dav_pedido, pre_data_emissao, pre_flag_c, pre_flag_p, pre_tpo_dav_pedido, ven_id, pre_md5,pre_sub_total,pre_desconto,pre_acrescimo,pre_vlr_total) VALUES ((select coalesce(max(pre_id),0)+1 from TB_PVENDA_DAVPED),@numero,@data,'N','N','C',@idatendente,@trava,0,0,0,0) RETURNING pre_id";
                        }
                        else
                        {
                            cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED set pre_md5 = @trava where pre_id = @id;";
                        }
                    }
                    else
                    {
                        if (comanda.Id.Equals(0))
                        {
                            // Flags 'N' pass the "not '*'" conditions of the COMANDA_CAB queries,
                            // so the new header counts as open right away.
                            cmdFb.CommandText = "INSERT INTO COMANDA_CAB (cmd_id,numero,data,flag_c,flag_p,vdd_codigo,flag_usu,subtotal,desconto,valor_total) VALUES ((select coalesce(max(cmd_id),0)+1 from comanda_cab),@numero,@data,'N','N',@idatendente,@trava,0,0,0) RETURNING cmd_id  ; ";
                        }
                        else
                        {
                            cmdFb.CommandText = "UPDATE COMANDA_CAB set flag_usu = @trava where cmd_id = @id ;";
                        }
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    // Parameters follow the same Id test as the SQL text. The UPDATE needs @id and
                    // @trava; the INSERT needs @numero, @data and @idatendente plus @trava.
                    if (!comanda.Id.Equals(0))
                    {
                        cmdFb.Parameters.AddWithValue("@id", comanda.Id);
                    }
                    else
                    {
                        cmdFb.Parameters.AddWithValue("@numero", comanda.Numero);
                        // Only the date part is stored: a Data of 14:35 on some day is written as
                        // midnight of that day.
                        cmdFb.Parameters.AddWithValue("@data", comanda.Data.Date);
                        cmdFb.Parameters.AddWithValue("@idatendente", comanda.IdAtendente);
                    }
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        // Example: attendant 7 gives "USU07", and attendant 123 gives "USU123",
                        // because PadLeft only adds characters and never cuts any.
                        cmdFb.Parameters.AddWithValue("@trava", "USU" + comanda.IdAtendente.ToString().PadLeft(2, '0'));
                    }
                    else
                    {
                        cmdFb.Parameters.AddWithValue("@trava", comanda.IdAtendente.ToString());
                    }
                    conn.fbConnection.Open();

                    if (!comanda.Id.Equals(0))
                    {
                        return await cmdFb.ExecuteNonQueryAsync();
                    }
                    else
                    {
                        // ExecuteScalarAsync returns the RETURNING column. The direct cast expects
                        // that id to come back as a 32-bit integer.
                        int retorno = (int)await cmdFb.ExecuteScalarAsync();
                        Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "Travou nova Comanda com ID[" + retorno.ToString() + "] Comanda: " + JsonConvert.SerializeObject(comanda));
                        return retorno;
                    }
                }
            }
        }
        /// <summary>
        /// Writes usuario into the marker column of an open header. Open means neither flag is '*'
        /// and, outside Sistema 1 or 3, fat_antec is not 'S'. The UPDATE changes nothing for a
        /// closed header, and that case is not reported. When novaRequisicao is true, it then adds
        /// a Requisicoes row with Executada "N" and returns the generated Id. GravaComanda looks
        /// that key up through IdRequisicao, and DestravaComanda removes the row if it is still
        /// unexecuted.
        /// </summary>
        public static async Task<long> TravaComandaById(int id, string usuario, bool novaRequisicao)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Travando Comanda ID[" + id.ToString() + "]");
            try
            {
                using (Conn conn = new Conn())
                {
                    using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                    {
                        if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                        {
                            cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED set pre_md5 = @usuario where pre_id = @id  and ((pre_flag_p<>'*') or (pre_flag_p is null)) and  ((pre_flag_c<>'*') or (pre_flag_c is null));";
                        }
                        else
                        {
                            cmdFb.CommandText = "UPDATE COMANDA_CAB SET FLAG_USU = @usuario where cmd_id = @id and ((flag_p<>'*') or (flag_p is null)) and  ((flag_c<>'*') or (flag_c is null)) and ((fat_antec<>'S') or (fat_antec is null)); ";
                        }
                        cmdFb.CommandType = CommandType.Text;
                        cmdFb.Connection = conn.fbConnection;
                        cmdFb.Parameters.Clear();
                        cmdFb.Parameters.AddWithValue("@id", id);
                        if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                        {
                            // Same format as TravaComanda, but padding the usuario string to two
                            // characters: "5" becomes "USU05", while "12" stays "USU12".
                            cmdFb.Parameters.AddWithValue("@usuario", "USU" + usuario.ToString().PadLeft(2, '0'));
                        }
                        else
                        {
                            cmdFb.Parameters.AddWithValue("@usuario", usuario.ToString());
                        }
                        conn.fbConnection.Open();
                        await cmdFb.ExecuteNonQueryAsync();
                    }
                }
                // The Requisicoes row is created only after the Firebird update has run without
                // throwing. An exception in either step is caught below and turned into -1.
                if ( novaRequisicao )
                {
                    using(SQLiteDbContext context = new SQLiteDbContext())
                    {
                        Requisicoes requisicao = new Requisicoes();
                        requisicao.Executada = "N";
                        context.Requisicoes.Add(requisicao);
                        await context.SaveChangesAsync();
                        // Id is read after SaveChangesAsync, because that is when the SQLite
                        // context fills in a generated key.
                        return requisicao.Id;
                    }
                }
                // 0 is returned when no request was asked for, and -1 on any error.
                return 0;
            }
            catch (Exception erro)
            {
                Console.Error.WriteLine(erro);
                return -1;
            }
        }
        /// <summary>
        /// Clears the marker column of an open header: to an empty string for Sistema 1 or 3, and
        /// to null otherwise. For the COMANDA_CAB layout, a null marker takes the header out of the
        /// FLAG_USU IS NOT NULL filter in CarregaComandasTravadas. Then, if idRequisicao names a
        /// Requisicoes row that is still Executada "N", that row is deleted, and a later
        /// GravaComanda with that id returns false. Executed rows are kept together with their
        /// stored Retorno.
        /// </summary>
        public async Task DestravaComanda(int id , long idRequisicao)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Destravando Comanda ID[" + id.ToString() + "]");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED set pre_md5 = '' where pre_id = @id  and ((pre_flag_p<>'*') or (pre_flag_p is null)) and  ((pre_flag_c<>'*') or (pre_flag_c is null));";
                    }
                    else
                    {
                        cmdFb.CommandText = "UPDATE COMANDA_CAB SET FLAG_USU = null where cmd_id = @id and ((flag_p<>'*') or (flag_p is null)) and  ((flag_c<>'*') or (flag_c is null)) and ((fat_antec<>'S') or (fat_antec is null)); ";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", id);

                    conn.fbConnection.Open();
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }
            // An idRequisicao of 0 or less skips the SQLite step. This covers the 0 and -1 values
            // that TravaComandaById can return.
            if ( idRequisicao > 0 )
            {
                using (SQLiteDbContext context = new SQLiteDbContext())
                {
                    Requisicoes? requisicao = await context.Requisicoes.FindAsync(idRequisicao);
                    if (requisicao != null)
                    {
                        if (requisicao.Executada.Equals("N"))
                        {
                            context.Requisicoes.Remove(requisicao);
                            await context.SaveChangesAsync();
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Stores the phone, the send flag and the document on a TB_PVENDA_DAVPED header, whatever
        /// Sistema is set to. enviaSMS becomes "S" or "N". cpfcnpj is written only when nfp is
        /// true; otherwise an empty string replaces whatever document was there.
        /// </summary>
        public async Task GravaSMSNFP(int id, Boolean enviaSMS, string fone, Boolean nfp, string cpfcnpj)
        {
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED SET PRE_SMS_TELEFONE = @fone, PRE_SMS_ENVIA = @sms, PRE_CPF_CNPJ = @nfp where pre_id = @id; ";
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", id);
                    cmdFb.Parameters.AddWithValue("@fone", fone);
                    cmdFb.Parameters.AddWithValue("@sms", (enviaSMS ? "S" : "N"));
                    cmdFb.Parameters.AddWithValue("@nfp", (nfp ? cpfcnpj : ""));
                    conn.fbConnection.Open();
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Writes the enviado text unchanged into PRE_SMS_ENVIADO of one TB_PVENDA_DAVPED row.
        /// There is no Sistema branch and no open-header filter.
        /// </summary>
        public async Task GravaSMSEnviado(int id, string enviado)
        {
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED SET PRE_SMS_ENVIADO = @enviado where pre_id = @id; ";
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", id);
                    cmdFb.Parameters.AddWithValue("@enviado", enviado);
                    conn.fbConnection.Open();
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Sets the printed column to 'E' on an open header, but only while that column is still
        /// null. A second call, or a call after the column was set to any other value, changes
        /// nothing. Sistema chooses between TB_PVENDA_DAVPED and COMANDA_CAB, with the same
        /// open-header conditions used elsewhere in this class.
        /// </summary>
        public async Task ExtratoComanda(int id)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Solicitando Impressão Extrato Comanda ID[" + id.ToString() + "]");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED set pre_impresso = 'E' where pre_id = @id  and pre_impresso is null and ((pre_flag_p<>'*') or (pre_flag_p is null)) and  ((pre_flag_c<>'*') or (pre_flag_c is null));";
                    }
                    else
                    {
                        cmdFb.CommandText = "UPDATE COMANDA_CAB SET impresso = 'E' where cmd_id = @id and impresso is null and ((flag_p<>'*') or (flag_p is null)) and  ((flag_c<>'*') or (flag_c is null)) and ((fat_antec<>'S') or (fat_antec is null)); ";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", id);

                    conn.fbConnection.Open();
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }
        }
        /// <summary>
        /// Changes flag_i from 'G' to 'N' on the COMANDA_ITENS rows whose cmd_imp_grupo equals id.
        /// Rows with any other flag_i are left alone, so repeating the call has no further effect.
        /// There is no Sistema branch here.
        /// </summary>
        public async Task ImpressaoGrupoComanda(int id)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Solicitando Impressão do Grupo Comanda ID[" + id.ToString() + "]");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText = "UPDATE COMANDA_ITENS SET flag_i = 'N' where cmd_imp_grupo = @id and flag_i = 'G'; ";
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", id);
                    conn.fbConnection.Open();
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }

        }
        /// <summary>
        /// Runs inside one transaction and writes only when Sistema is 1 or 3; for other values it
        /// commits without having written anything and returns true. With idComandaNew 0, the old
        /// header just takes numeroNew as its number. Otherwise the old totals are added onto the
        /// new header, the old items are renumbered after the new header's last sequence and
        /// written through ComandaItens.TransfereTodosItensComanda, and then the old items and the
        /// old header are deleted. On an FbException it rolls back and returns false.
        /// </summary>
        public async Task<Boolean> TransferirComanda(int idComandaOld, int idComandaNew, int numeroNew)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Iniciando Transferência Para Nova Comanda Número[" + numeroNew.ToString() + "] ID Anterior [" + idComandaOld.ToString() + "] para nova Comanda ID [" + idComandaNew.ToString() + "]");
            using (Conn conn = new Conn())
            {
                conn.fbConnection.Open();
                using (FbTransaction ft = conn.fbConnection.BeginTransaction())
                {
                    using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                    {
                        try
                        {
                            cmdFb.CommandType = CommandType.Text;
                            cmdFb.Connection = conn.fbConnection;
                            cmdFb.Transaction = ft;

                            if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                            {
                                if (idComandaNew.Equals(0))
                                {
                                    cmdFb.Parameters.Clear();
                                    cmdFb.Parameters.AddWithValue("@idOld", idComandaOld);
                                    cmdFb.Parameters.AddWithValue("@numeroNew", numeroNew);
                                    // Renumbering only: the items stay on the same pre_id. The
                                    // UPDATE matches nothing unless the header is open and of type
                                    // 'C'.
                                    cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED set pre_nr_dav_pedido = @numeroNew where pre_id = @idOld and ((pre_flag_p<>'*') or (pre_flag_p is null)) and  ((pre_flag_c<>'*') or (pre_flag_c is null)) and (pre_tpo_dav_pedido = 'C') ;";
                                    await cmdFb.ExecuteNonQueryAsync();
                                }
                                else
                                {
                                    // CarregaComanda opens its own Conn, separate from ft. First
                                    // needs at least one row, and for Sistema 1 or 3
                                    // CarregaComanda returns a row only for an open header of type
                                    // 'C'.
                                    IEnumerable<Comanda> listaComandas = await CarregaComanda(idComandaOld);
                                    Comanda comandaOld = listaComandas.First();
                                    // Amounts are added, not replaced. Example: a new header with
                                    // subtotal 30.00 and an old one with 12.50 ends at 42.50;
                                    // discount and total add up the same way.
                                    cmdFb.CommandText = "UPDATE TB_PVENDA_DAVPED set pre_sub_total = pre_sub_total + @subTotal, pre_desconto = pre_desconto + @desconto, pre_vlr_total = pre_vlr_total + @total where pre_id = @idNew ;";
                                    cmdFb.Parameters.Clear();
                                    cmdFb.Parameters.AddWithValue("@idNew", idComandaNew);
                                    cmdFb.Parameters.AddWithValue("@subTotal", comandaOld.SubTotal);
                                    cmdFb.Parameters.AddWithValue("@desconto", comandaOld.Desconto);
                                    cmdFb.Parameters.AddWithValue("@total", comandaOld.Total);
                                    await cmdFb.ExecuteNonQueryAsync();
                                    // MAX over no rows gives a database null, not zero. The DBNull
                                    // test on the next line turns that into 0.
                                    cmdFb.CommandText = "SELECT MAX(ITE_NR_SEQ_ITEM) FROM TB_PVENDA_DAVPED_ITENS where pre_id = @idNew ; ";
                                    cmdFb.Parameters.Clear();
                                    cmdFb.Parameters.AddWithValue("@idNew", idComandaNew);
                                    object nAux = await cmdFb.ExecuteScalarAsync();
                                    // The moved items are numbered after the target's last
                                    // sequence. Example: target max 4 and three items give 5, 6
                                    // and 7; a target with no items gives 1, 2 and 3.
                                    int ordem = nAux is DBNull ? 0 : (int)nAux;
                                    // Holds the new sequence number of the most recent item whose
                                    // Produto_id_ref equals its own old Ordem. Every item with a
                                    // positive Produto_id_ref is pointed at that number.
                                    int produto_id_ref = 0;
                                    ComandaItens comandaItens = new ComandaItens();
                                    IEnumerable<ComandaItens> itens = await comandaItens.CarregaItensComanda(idComandaOld);
                                    foreach (ComandaItens item in itens)
                                    {
                                        item.IdComanda = idComandaNew;
                                        ordem++;
                                        // Example with a target maximum of 4: an item with old
                                        // Ordem 1 and ref 1 becomes Ordem 5 and sets
                                        // produto_id_ref to 5, so its ref becomes 5. The next
                                        // item, with Ordem 2 and ref 1, becomes 6 with ref 5. An
                                        // item with ref 0 becomes 7 and keeps ref 0.
                                        if ( item.Produto_id_ref == item.Ordem)
                                        {
                                            produto_id_ref = ordem;
                                        }
                                        // The old sequence number is saved as text in Observacao
                                        // before Ordem is overwritten. Swapping these two lines
                                        // would store the new number instead.
                                        item.Observacao = item.Ordem.ToString();
                                        item.Ordem = ordem;
                                        if (item.Produto_id_ref > 0)
                                        {
                                            item.Produto_id_ref = produto_id_ref;
                                        }
                                    }
                                    Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Iniciando Gravação Itens Transferência Nova Comanda Número[" + numeroNew.ToString() + "] ID Anterior [" + idComandaOld.ToString() + "] para nova Comanda ID [" + idComandaNew.ToString() + "]" );
                                    await comandaItens.TransfereTodosItensComanda(itens.ToArray(), ft, idComandaOld);
                                    Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Finalizou Gravação Itens Transferência Nova Comanda Número[" + numeroNew.ToString() + "] ID Anterior [" + idComandaOld.ToString() + "] para nova Comanda ID [" + idComandaNew.ToString() + "]");
                                    // The old item rows are deleted before the old header. Both
                                    // deletes and the total update above run on ft, so an
                                    // FbException at any point rolls them all back.
                                    cmdFb.Parameters.Clear();
                                    cmdFb.Parameters.AddWithValue("@idOld", idComandaOld);
                                    cmdFb.CommandText = "DELETE FROM TB_PVENDA_DAVPED_ITENS WHERE pre_id = @idOld ;";
                                    await cmdFb.ExecuteNonQueryAsync();
                                    cmdFb.CommandText = "DELETE FROM TB_PVENDA_DAVPED WHERE pre_id = @idOld ;";
                                    await cmdFb.ExecuteNonQueryAsync();
                                }
                             }

                            ft.Commit();
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Finalizou Transferência Para Nova Comanda Número[" + numeroNew.ToString() + "] ID Anterior [" + idComandaOld.ToString() + "] para nova Comanda ID [" + idComandaNew.ToString() + "]");
                            return true;
                        }
                        catch (FbException erro)
                        {
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + " Falha ao Transferir Para Nova Comanda Número[" + numeroNew.ToString() + "] ID Anterior [" + idComandaOld.ToString() + "] para nova Comanda ID [" + idComandaNew.ToString() + "]");
                            Console.Error.WriteLine(erro);
                            ft.Rollback();
                            return false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Lists every open header. For Sistema 1 or 3, open means both flags 'N', type 'C', and no
        /// row in TB_PVENDA_DAVPED_FIN; the left join with the null test keeps only headers that
        /// have no such row. For other values, open means neither flag is '*' and fat_antec is not
        /// 'S' (null counts as unset), and rows are sorted by numero. The parent number comes from
        /// a left self-join on cmd_id_ref, so headers without a parent still appear and get 0 in
        /// ReadAllAsync.
        /// </summary>
        public async Task<IEnumerable<Comanda>> CarregaComandas()
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[CarregaComandas] Carregando Todas as Comandas");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "SELECT PD.pre_id,pre_nr_dav_pedido,pre_data_emissao,ven_id,cli_id,pre_sub_total,pre_desconto,pre_vlr_total,pre_flag_c,pre_flag_p,pre_md5 as flag_usu,0 as idcomandapai, 0 as numerocomandapai FROM TB_PVENDA_DAVPED PD left join TB_PVENDA_DAVPED_FIN PDF on PDF.pre_id = PD.pre_id where PD.pre_flag_p ='N' and PD.pre_flag_c = 'N' and PD.pre_tpo_dav_pedido = 'C' and PDF.pre_id is null ;";
                    }
                    else
                    {
                        cmdFb.CommandText = "SELECT cc.cmd_id,cc.numero,cc.data,cc.vdd_codigo,cc.cli_codigo,cc.subtotal,cc.desconto,cc.valor_total,  cc.flag_c,cc.flag_p,cc.flag_usu,cc.cmd_id_ref,ccPai.numero as numeropai  FROM COMANDA_CAB cc LEFT JOIN COMANDA_CAB ccPai on ccPai.cmd_id = cc.cmd_id_ref WHERE ((cc.flag_p<>'*') or (cc.flag_p is null)) and  ((cc.flag_c<>'*') or (cc.flag_c is null)) and ((cc.fat_antec<>'S') or (cc.fat_antec is null)) order by cc.numero ;";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    conn.fbConnection.Open();
                    // ReadAllAsync is awaited inside the using blocks, so every row is read while
                    // the command and the connection are still alive. ReadAllAsync then disposes
                    // the reader itself.
                    var reader = await cmdFb.ExecuteReaderAsync();
                    return await ReadAllAsync(reader);
                }
            }
        }

        /// <summary>
        /// For layouts other than 1 or 3, this is the CarregaComandas query limited to headers
        /// whose FLAG_USU is not null, without ordering. For Sistema 1 or 3 the query text is the
        /// same as in CarregaComandas, so it returns open headers whether or not pre_md5 is set.
        /// </summary>
        public async Task<IEnumerable<Comanda>> CarregaComandasTravadas()
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[CarregaComandasTravadas] Carregando Todas as Comandas Travadas");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "SELECT PD.pre_id,pre_nr_dav_pedido,pre_data_emissao,ven_id,cli_id,pre_sub_total,pre_desconto,pre_vlr_total,pre_flag_c,pre_flag_p,pre_md5 as flag_usu,0 as idcomandapai, 0 as numerocomandapai FROM TB_PVENDA_DAVPED PD left join TB_PVENDA_DAVPED_FIN PDF on PDF.pre_id = PD.pre_id where PD.pre_flag_p ='N' and PD.pre_flag_c = 'N' and PD.pre_tpo_dav_pedido = 'C' and PDF.pre_id is null ;";
                    }
                    else
                    {
                        cmdFb.CommandText = "SELECT cc.cmd_id,cc.numero,cc.data,cc.vdd_codigo,cc.cli_codigo,cc.subtotal,cc.desconto,cc.valor_total,  cc.flag_c,cc.flag_p,cc.flag_usu,cc.cmd_id_ref,ccPai.numero as numeropai  FROM COMANDA_CAB cc LEFT JOIN COMANDA_CAB ccPai on ccPai.cmd_id = cc.cmd_id_ref WHERE cc.FLAG_USU IS NOT NULL  and ((cc.flag_p<>'*') or (cc.flag_p is null)) and  ((cc.flag_c<>'*') or (cc.flag_c is null)) and ((cc.fat_antec<>'S') or (cc.fat_antec is null));";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    conn.fbConnection.Open();
                    var reader = await cmdFb.ExecuteReaderAsync();
                    return await ReadAllAsync(reader);
                }

            }
        }
        /// <summary>
        /// Returns a list with zero or one Comanda: the open header with the given id. The Sistema
        /// 1 or 3 query uses only the header table and leaves out the TB_PVENDA_DAVPED_FIN check
        /// that CarregaComandas applies.
        /// </summary>
        public async Task<IEnumerable<Comanda>> CarregaComanda(int id)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[CarregaComanda(int id)] Carregando a Comanda ID[" + id.ToString() + "]");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "SELECT pre_id,pre_nr_dav_pedido,pre_data_emissao,ven_id,cli_id,pre_sub_total,pre_desconto,pre_vlr_total,pre_flag_c,pre_flag_p,pre_md5 as flag_usu,0 as idcomandapai, 0 as numerocomandapai FROM TB_PVENDA_DAVPED where pre_id = @id and pre_flag_p ='N' and pre_flag_c = 'N' and pre_tpo_dav_pedido = 'C' ;";
                    }
                    else
                    {
                        cmdFb.CommandText = "SELECT cc.cmd_id,cc.numero,cc.data,cc.vdd_codigo,cc.cli_codigo,cc.subtotal,cc.desconto,cc.valor_total,  cc.flag_c,cc.flag_p,cc.flag_usu,cc.cmd_id_ref,ccPai.numero as numeropai  FROM COMANDA_CAB cc LEFT JOIN COMANDA_CAB ccPai on ccPai.cmd_id = cc.cmd_id_ref WHERE cc.cmd_id = @id and ((cc.flag_p<>'*') or (cc.flag_p is null)) and  ((cc.flag_c<>'*') or (cc.flag_c is null)) and ((cc.fat_antec<>'S') or (cc.fat_antec is null));";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", id);
                    conn.fbConnection.Open();
                    var reader = await cmdFb.ExecuteReaderAsync();
                    return await ReadAllAsync(reader);
                }
            }

        }
        /// <summary>
        /// Result of ComandaIdPeloNumero. An id of 0 with travada "" means no open header carried
        /// the number.
        /// </summary>
        public struct RetComandaIdPeloNumero
        {
            public int id;
            public string travada;
        }
        /// <summary>
        /// Finds an open header by its display number and returns its id and the text of its marker
        /// column. If several open headers share the number, only the first row the reader yields
        /// is used. A null marker comes back as "", because ToString on DBNull returns an empty
        /// string.
        /// </summary>
        public async Task<RetComandaIdPeloNumero> ComandaIdPeloNumero(int numero)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaIdPeloNumero(int numero)] Buscando ID da Comanda Número[" + numero.ToString() + "]");
            RetComandaIdPeloNumero ret = new RetComandaIdPeloNumero();
    
               using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "SELECT pre_id as id,pre_md5 as travada FROM TB_PVENDA_DAVPED where pre_nr_dav_pedido = @numero and pre_flag_p ='N' and pre_flag_c = 'N' and pre_tpo_dav_pedido = 'C' ;";
                    }
                    else
                    {
                        // Outside Sistema 1 or 3, a header counts as open unless one of its flags
                        // is '*' or fat_antec is 'S'.
                        cmdFb.CommandText = "SELECT cmd_id as id,flag_usu as travada FROM COMANDA_CAB WHERE NUMERO = @numero and ((flag_p<>'*') or (flag_p is null)) and  ((flag_c<>'*') or (flag_c is null)) and ((fat_antec<>'S') or (fat_antec is null));";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@numero", numero);
                    conn.fbConnection.Open();
                    using(var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        if (reader.Read())
                        {
                            if ( reader[0] == null)
                            {
                                ret.id = 0;
                                ret.travada = "";
                                Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaIdPeloNumero(int numero)] Leu ID mas não encontrou da Comanda Número[" + numero.ToString() + "]");
                            }
                            else
                            {
                                ret.id = (int)reader[0];
                                ret.travada = reader[1].ToString();
                                Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaIdPeloNumero(int numero)] Retornou ID["+ret.id.ToString() + "] Comanda Número[" + numero.ToString() + "] - " + JsonConvert.SerializeObject(ret));
                            }
                            return ret;
                        }
                        else
                        {
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaIdPeloNumero(int numero)] Não Leu ID da Comanda Número[" + numero.ToString() + "]");
                            ret.id = 0;
                            ret.travada = "";
                            return ret;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Result of ComandaIdByTag. All three fields are zero or empty when nothing matched.
        /// </summary>
        public struct RetComandaIdbyTag
        {
            public int id;
            public int numero;
            public string travada;
        }
        /// <summary>
        /// Resolves a tag string to an open COMANDA_CAB header, ignoring Sistema. When
        /// HabilitaQrCode is "S" and the tag parses as an integer, the tag is compared with numero;
        /// otherwise it is compared as text with nro_chip. Example: tag "15" with HabilitaQrCode
        /// "S" finds the open header numbered 15, while the same tag with any other setting looks
        /// for nro_chip '15'.
        /// </summary>
        public async Task<RetComandaIdbyTag> ComandaIdByTag(string tag)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaIdByTag(int numero)] Buscando ID da Comanda TAG Número[" + tag + "]");
            Boolean tagEhAtiva = false;
            int numero = 0;
           
            // Because && short-circuits, TryParse runs only when the setting is "S". Otherwise
            // numero stays 0 and the nro_chip branch is taken.
            if (Program.AppConfiguration.HabilitaQrCode.Equals("S") && Int32.TryParse(tag, out numero))
            {
                tagEhAtiva = true;
            }
            RetComandaIdbyTag ret = new RetComandaIdbyTag();
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    if (tagEhAtiva)
                    {
                        cmdFb.CommandText = "SELECT cmd_id as id,numero,flag_usu as travada FROM COMANDA_CAB WHERE numero = @numero and ((flag_p<>'*') or (flag_p is null)) and  ((flag_c<>'*') or (flag_c is null)) and ((fat_antec<>'S') or (fat_antec is null));";
                        cmdFb.Parameters.AddWithValue("@numero", numero);
                    }
                    else
                    {
                        cmdFb.CommandText = "SELECT cmd_id as id,numero,flag_usu as travada FROM COMANDA_CAB WHERE nro_chip = @numero and ((flag_p<>'*') or (flag_p is null)) and  ((flag_c<>'*') or (flag_c is null)) and ((fat_antec<>'S') or (fat_antec is null));";
                        // The same @numero placeholder is used here, but it is bound to the raw
                        // tag string rather than to the parsed number.
                        cmdFb.Parameters.AddWithValue("@numero", tag);
                    }
                    conn.fbConnection.Open();
                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        if (reader.Read())
                        {
                            if (reader[0]==null)
                            {
                                ret.id = 0;
                                ret.numero = 0;
                                ret.travada = "";
                                Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaIdByTag(int numero)] Leu ID mas não encontrou Comanda TAG Número[" + tag + "]");
                            }
                            else
                            {
                                ret.id = (int)reader[0];
                                // The columns are read by position in the order of the SELECT: id,
                                // then numero, then the marker.
                                ret.numero = (int)reader[1];
                                ret.travada = reader[2].ToString();
                                Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaIdByTag(int numero)] Retornou ID[" + ret.id.ToString() + "] Comanda TAG Número[" + tag + "] - " + JsonConvert.SerializeObject(ret));
                            }
                            return ret;
                        }
                        else
                        {
                            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaIdByTag(int numero)] Não Leu ID da Comanda TAG Número[" + tag + "]");
                            ret.id = 0;
                            ret.numero = 0;
                            ret.travada = "";
                            return ret;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Returns the id of the wristband whose chip number is numero, or 0 when there is none.
        /// </summary>
        public async Task<Int32> ComandaPelaTAG(int numero)
        {
            // Unlike ComandaIdByTag, this reads RES_PULSEIRAS rather than COMANDA_CAB and takes
            // the chip number as an int. ExecuteScalarAsync gives null when no row matches.
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandaPelaTAG(int numero)] Buscando Comanda pela TAG Número[" + numero.ToString() + "]");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText = "SELECT id FROM RES_PULSEIRAS WHERE NRO_CHIP = @numero;";
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@numero", numero);
                    conn.fbConnection.Open();
                    object retorno = await cmdFb.ExecuteScalarAsync();
                    return retorno == null ? 0 : (int)retorno;
                }
            }
        }
        /// <summary>
        /// For layouts other than 1 or 3, returns the open headers whose cmd_id_ref equals idGrupo,
        /// ordered by cmd_id; the inner self-join also requires the referenced parent row to exist.
        /// For Sistema 1 or 3 the query has no parent column and returns the one open header whose
        /// own pre_id is idGrupo.
        /// </summary>
        public async Task<IEnumerable<Comanda>> CarregaComandaPeloGrupo(int idGrupo)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[CarregaComandaPeloGrupo(int idGrupo)] Carregando a ComandaGrupo IDGRUPO[" + idGrupo.ToString() + "]");
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "SELECT pre_id,pre_nr_dav_pedido,pre_data_emissao,ven_id,cli_id,pre_sub_total,pre_desconto,pre_vlr_total,pre_flag_c,pre_flag_p,pre_md5 as flag_usu,0 as idcomandapai, 0 as numerocomandapai FROM TB_PVENDA_DAVPED where pre_id = @id and pre_flag_p ='N' and pre_flag_c = 'N' and pre_tpo_dav_pedido = 'C' ;";
                    }
                    else
                    {
                        cmdFb.CommandText = "SELECT cc.cmd_id,cc.numero,cc.data,cc.vdd_codigo,cc.cli_codigo,cc.subtotal,cc.desconto,cc.valor_total,  cc.flag_c,cc.flag_p,cc.flag_usu,cc.cmd_id_ref,ccPai.numero as numeropai FROM COMANDA_CAB cc INNER JOIN COMANDA_CAB ccPai on ccPai.cmd_id = cc.cmd_id_ref WHERE cc.cmd_id_ref = @id and ((cc.flag_p<>'*') or (cc.flag_p is null)) and  ((cc.flag_c<>'*') or (cc.flag_c is null)) and ((cc.fat_antec<>'S') or (cc.fat_antec is null)) ORDER BY cc.cmd_id;";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", idGrupo);
                    conn.fbConnection.Open();
                    var reader = await cmdFb.ExecuteReaderAsync();
                    return await ReadAllAsync(reader);
                }
            }
        }
        /// <summary>
        /// One open header's display number and chip text, as returned by ComandasAbertas.
        /// </summary>
        public struct RetComandasAbertas
        {
            public int numero;
            public string tag;
        }

        /// <summary>
        /// Lists numero and NRO_CHIP of every open COMANDA_CAB header, with no Sistema branch and
        /// no ordering. Unlike ReadAllAsync, both columns are read without a null check.
        /// </summary>
        public async Task<List<RetComandasAbertas>> ComandasAbertas()
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[ComandasAbertas()] Buscando Comandas Abertas");
            List<RetComandasAbertas> ret = new List<RetComandasAbertas>();
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText = "SELECT numero,NRO_CHIP as tag FROM COMANDA_CAB WHERE ((flag_p<>'*') or (flag_p is null)) and ((flag_c<>'*') or (flag_c is null)) and ((fat_antec<>'S') or (fat_antec is null));";
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.Clear();
                    conn.fbConnection.Open();
                    using (FbDataReader fdr = await cmdFb.ExecuteReaderAsync() )
                    {
                        while (await fdr.ReadAsync())
                        {
                            ret.Add(new RetComandasAbertas()
                            {
                                numero = await fdr.GetFieldValueAsync<int>(0),
                                tag = await fdr.GetFieldValueAsync<string>(1)
                            });
                        }
                    }
                   
                    return ret;
                }
            }
        }
        /// <summary>
        /// Turns every row of a Carrega query into a Comanda by position: columns 0 to 12 match the
        /// constructor parameters. Columns 0 to 2 (id, number and date) are read without a null
        /// check, and the others turn a database null into 0, 0f or "". The two branches differ
        /// only in the type requested for the three money columns: double for Sistema 1 or 3,
        /// decimal otherwise, both narrowed to float. A query change that alters those column types
        /// has to be matched here.
        /// </summary>
        private async Task<List<Comanda>> ReadAllAsync(System.Data.Common.DbDataReader reader)
        {
            var comandas = new List<Comanda>();
            // The reader is disposed here, before the caller's using blocks dispose the command
            // and the connection.
            using (reader)
            {
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {
                    while (await reader.ReadAsync())
                    {
                        comandas.Add(new Comanda(
                            await reader.GetFieldValueAsync<int>(0),
                            await reader.GetFieldValueAsync<int>(1),
                            await reader.GetFieldValueAsync<DateTime>(2),
                            (await reader.IsDBNullAsync(3) ? 0 : await reader.GetFieldValueAsync<int>(3)),
                            (await reader.IsDBNullAsync(4) ? 0 : await reader.GetFieldValueAsync<int>(4)),
                            (await reader.IsDBNullAsync(5) ? 0f : (float)await reader.GetFieldValueAsync<double>(5)),
                            (await reader.IsDBNullAsync(6) ? 0f : (float)await reader.GetFieldValueAsync<double>(6)),
                            (await reader.IsDBNullAsync(7) ? 0f : (float)await reader.GetFieldValueAsync<double>(7)),
                            (await reader.IsDBNullAsync(8) ? "" : await reader.GetFieldValueAsync<string>(8)),
                            (await reader.IsDBNullAsync(9) ? "" : await reader.GetFieldValueAsync<string>(9)),
                            (await reader.IsDBNullAsync(10) ? "" : await reader.GetFieldValueAsync<string>(10)),
                            (await reader.IsDBNullAsync(11) ? 0 : await reader.GetFieldValueAsync<int>(11)),
                            (await reader.IsDBNullAsync(12) ? 0 : await reader.GetFieldValueAsync<int>(12))
                            ));
                    }
                }
                else
                {
                    while (await reader.ReadAsync())
                    {
                        comandas.Add(new Comanda(
                            await reader.GetFieldValueAsync<int>(0),
                            await reader.GetFieldValueAsync<int>(1),
                            await reader.GetFieldValueAsync<DateTime>(2),
                            (await reader.IsDBNullAsync(3) ? 0 : await reader.GetFieldValueAsync<int>(3)),
                            (await reader.IsDBNullAsync(4) ? 0 : await reader.GetFieldValueAsync<int>(4)),
                            (await reader.IsDBNullAsync(5) ? 0f : (float)await reader.GetFieldValueAsync<decimal>(5)),
                            (await reader.IsDBNullAsync(6) ? 0f : (float)await reader.GetFieldValueAsync<decimal>(6)),
                            (await reader.IsDBNullAsync(7) ? 0f : (float)await reader.GetFieldValueAsync<decimal>(7)),
                            (await reader.IsDBNullAsync(8) ? "" : await reader.GetFieldValueAsync<string>(8)),
                            (await reader.IsDBNullAsync(9) ? "" : await reader.GetFieldValueAsync<string>(9)),
                            (await reader.IsDBNullAsync(10) ? "" : await reader.GetFieldValueAsync<string>(10)),
                            (await reader.IsDBNullAsync(11) ? 0 : await reader.GetFieldValueAsync<int>(11)),
                            (await reader.IsDBNullAsync(12) ? 0 : await reader.GetFieldValueAsync<int>(12))
                            ));
                    }
                }
                // An empty result set gives an empty list, not null.
                return comandas;
            }
        }
    }
}
