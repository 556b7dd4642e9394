/*
 * Loads and stores tab items in the point-of-sale Firebird database, picking table, columns and
 * parameters from Program.AppConfiguration.Sistema on every call, so a changed setting applies to
 * the next call. CarregaItensComanda opens its own Conn and hands the reader to ReadAllAsync,
 * which builds objects through the long constructor in column order. InsereTodosItensComanda and
 * TransfereTodosItensComanda instead borrow the connection of the caller's transaction and run one
 * statement per item, leaving commit, rollback and the connection's lifetime to the caller.
 * TransfereTodosItensComanda uses TB_PVENDA_DAVPED_ITENS whatever the Sistema.
 */
using CoreApi.Connector;
using FirebirdSql.Data.FirebirdClient;
using System.Data;

namespace CoreApi.Models
{
    /// <summary>
    /// An item of a tab. Sistema 1 and 3 keep the items in TB_PVENDA_DAVPED_ITENS, keyed by
    /// PRE_ID and ITE_NR_SEQ_ITEM; the others in COMANDA_ITENS, keyed by CMD_ID and MOVINCR.
    /// </summary>
    public class ComandaItens
    {
        /// <summary>
        /// Leaves every property at its default: numbers at 0 and strings at null.
        /// </summary>
        public ComandaItens()
        {
        }
        /// <summary>
        /// Assigns the arguments one to one. ReadAllAsync passes them by position, so reordering
        /// these parameters would silently put columns into the wrong properties.
        /// </summary>
        public ComandaItens(int idComanda, int ordem, long codigoProduto, string descricao, float quantidade, float precoUnitario, float desconto, float valorTotal, string flagC, string observacao, string flagI, int produto_id_ref, string md5, int localEstoque, int idVendedor, string nomeVendedor, string hora, int impGrupo)
        {
            IdComanda = idComanda;
            Ordem = ordem;
            CodigoProduto = codigoProduto;
            Descricao = descricao;
            Quantidade = quantidade;
            PrecoUnitario = precoUnitario;
            Desconto = desconto;
            ValorTotal = valorTotal;
            FlagC = flagC;
            Observacao = observacao;
            FlagI = flagI;
            Produto_id_ref = produto_id_ref;
            Md5 = md5;
            LocalEstoque = localEstoque;
            IdVendedor = idVendedor;
            NomeVendedor = nomeVendedor;
            Hora = hora;
            ImpGrupo = impGrupo;
        }
        public int IdComanda { get; set; }
        public int Ordem { get; set; }
        /// <summary>
        /// A long, so that both the decimal product id of the TB layout and the int code of the
        /// other layout fit.
        /// </summary>
        public long CodigoProduto { get; set; }
        /// <summary>
        /// Written only under Sistema 1 and 3. The other layout keeps no description per item and
        /// fills it on load from PRODUTOS.
        /// </summary>
        public string Descricao { get; set; }
        public float Quantidade { get; set; }
        public float PrecoUnitario { get; set; }
        public float Desconto { get; set; }
        /// <summary>
        /// Stored as given; nothing here derives it from quantity, price and discount.
        /// </summary>
        public float ValorTotal { get; set; }
        public string FlagC { get; set; }
        /// <summary>
        /// TransfereTodosItensComanda expects this to hold the item's old sequence as decimal
        /// digits rather than a note.
        /// </summary>
        public string Observacao { get; set; }
        public string FlagI { get; set; }
        /// <summary>
        /// Sequence of the head item of this item's group; equal to Ordem on the head itself and 0
        /// when the item belongs to no group.
        /// </summary>
        public int Produto_id_ref { get; set; }
        public string Md5 { get; set; }
        /// <summary>
        /// LocalEstoque, IdVendedor, NomeVendedor, Hora and ImpGrupo are stored and loaded only
        /// outside Sistema 1 and 3. NomeVendedor is never written; it is only read through the
        /// VENDEDORES join.
        /// </summary>
        public int LocalEstoque { get; set; }
        public int IdVendedor { get; set; }
        public string NomeVendedor { get; set; }
        public string Hora { get; set; }
        public int ImpGrupo { get; set; }

        /// <summary>
        /// Inserts every item inside the caller's transaction; committing or rolling back is left
        /// to the caller.
        /// </summary>
        public async Task InsereTodosItensComanda(ComandaItens[] itens, FbTransaction ft)
        {
            // The command uses the transaction's connection, which must already be open; the using
            // block disposes only the command.
            using (FbCommand cmdFb = ft.Connection.CreateCommand())
            {
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {
                    // Thirteen columns; stock location, seller, time and print group have no place
                    // in this table.
                    cmdFb.CommandText = "INSERT INTO TB_PVENDA_DAVPED_ITENS (pre_id,ite_nr_seq_item,pro_id,ite_descricao,ite_quantidade,ite_preco_unit,ite_desconto,ite_vlr_total,ite_flag_c,ite_observacao,ite_flag_i,ite_nr_seq_ref,ite_md5) VALUES (@id,@ordem,@produto,@descricao,@quantidade,@preco,@desconto,@total,@flagc,@observacao,@flagi,@ref,@md5);";
                }
                else
                {
                    // Sixteen columns, with no description column.
                    cmdFb.CommandText = "INSERT INTO COMANDA_ITENS (cmd_id,movincr,codipro,quant,preco_un,desconto,valor_total,flag_c,observacao,flag_i,movincr_ref,md5,local_estoque,vdd_codigo,hora,cmd_imp_grupo) VALUES (@id,@ordem,@produto,@quantidade,@preco,@desconto,@total,@flagc,@observacao,@flagi,@ref,@md5,@local,@vendedor,@hora,@grupo);";
                }
                cmdFb.CommandType = CommandType.Text;
                // Ties each insert to the caller's transaction, so they all commit or roll back
                // together.
                cmdFb.Transaction = ft;
                foreach (ComandaItens item in itens)
                {
                    // One command is reused for every item, so the previous item's values are
                    // removed before the next item's are bound.
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@id", item.IdComanda);
                    cmdFb.Parameters.AddWithValue("@ordem", item.Ordem);
                    cmdFb.Parameters.AddWithValue("@produto", item.CodigoProduto);
                    cmdFb.Parameters.AddWithValue("@quantidade", item.Quantidade);
                    cmdFb.Parameters.AddWithValue("@preco", item.PrecoUnitario);
                    cmdFb.Parameters.AddWithValue("@desconto", item.Desconto);
                    cmdFb.Parameters.AddWithValue("@total", item.ValorTotal);
                    cmdFb.Parameters.AddWithValue("@flagc", item.FlagC);
                    cmdFb.Parameters.AddWithValue("@observacao", item.Observacao);
                    cmdFb.Parameters.AddWithValue("@flagi", item.FlagI);
                    cmdFb.Parameters.AddWithValue("@ref", item.Produto_id_ref);
                    cmdFb.Parameters.AddWithValue("@md5", item.Md5);
                    // Adds only the parameters named by the statement chosen above: @descricao for
                    // the TB layout, or the four extra fields for the other.
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.Parameters.AddWithValue("@descricao", item.Descricao);
                    }
                    else
                    {
                        cmdFb.Parameters.AddWithValue("@local", item.LocalEstoque);
                        cmdFb.Parameters.AddWithValue("@vendedor", item.IdVendedor);
                        cmdFb.Parameters.AddWithValue("@hora", item.Hora);
                        cmdFb.Parameters.AddWithValue("@grupo", item.ImpGrupo);
                    }
                    // One round trip per item. An empty array runs nothing, and a failing insert
                    // throws out of the loop with the earlier rows still pending in the
                    // transaction.
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Loads the items of one tab in sequence order.
        /// </summary>
        public async Task<IEnumerable<ComandaItens>> CarregaItensComanda(int id)
        {
            // Logs to the console with a millisecond timestamp before touching the database.
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[CarregaItensComanda(int id)] Carregando os Itens da Comanda ID[" + id.ToString() + "]");
            // Each call opens and closes its own connection, independent of any transaction.
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                    {
                        cmdFb.CommandText = "SELECT pre_id,ite_nr_seq_item,pro_id,ite_descricao,ite_quantidade,ite_preco_unit,ite_desconto,ite_vlr_total,ite_flag_c,ite_observacao,ite_flag_i,ite_nr_seq_ref,ite_md5 FROM TB_PVENDA_DAVPED_ITENS WHERE pre_id = @id ORDER BY ite_nr_seq_item;";
                    }
                    else
                    {
                        // The LEFT JOINs keep items whose product or seller row is missing; their
                        // description and seller name come back null and are read as empty
                        // strings.
                        cmdFb.CommandText = "SELECT ci.cmd_id,ci.movincr,ci.codipro,p.descricao,ci.quant,ci.preco_un,ci.desconto,ci.valor_total,ci.flag_c,ci.observacao,ci.flag_i,ci.movincr_ref,ci.md5,ci.local_estoque,ci.vdd_codigo,v.vdd_nome,ci.hora,ci.cmd_imp_grupo FROM COMANDA_ITENS ci LEFT JOIN PRODUTOS p on p.codipro = ci.codipro LEFT JOIN VENDEDORES v on v.vdd_codigo = ci.vdd_codigo WHERE ci.cmd_id = @id ORDER BY ci.movincr;";
                    }
                    cmdFb.CommandType = CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.AddWithValue("@id", id);
                    conn.fbConnection.Open();
                    var reader = await cmdFb.ExecuteReaderAsync();
                    // Awaited inside the using blocks so every row is read before the command and
                    // connection are disposed; an unknown id yields an empty list.
                    return await ReadAllAsync(reader);
                }
            }
        }

        /// <summary>
        /// Writes items moved from tab idComandaOld to their new tab, inside the caller's
        /// transaction. Each item already carries its new tab, sequence and head reference, and
        /// holds its old sequence in Observacao; the rest of the row is copied from that original
        /// row, so its real observation is kept. Removing the old rows is left to the caller.
        /// </summary>
        public async Task TransfereTodosItensComanda(ComandaItens[] itens, FbTransaction ft, int idComandaOld)
        {
            using (FbCommand cmdFb = ft.Connection.CreateCommand())
            {
                // Copies the rest of the row from the old tab in one INSERT ... SELECT. If no row
                // matches @idOld and @ordemOld, nothing is inserted and no error is raised.
                cmdFb.CommandText = "INSERT INTO TB_PVENDA_DAVPED_ITENS (pre_id,ite_nr_seq_item,ite_nr_seq_ref,pro_id,ite_descricao,ite_quantidade,ite_preco_unit,ite_desconto,ite_vlr_total,ite_flag_c,ite_observacao,ite_flag_i,ite_md5) " +
                                    "SELECT @idNew,@ordem,@ref,pro_id,ite_descricao,ite_quantidade,ite_preco_unit,ite_desconto,ite_vlr_total,ite_flag_c,ite_observacao,ite_flag_i,ite_md5 FROM TB_PVENDA_DAVPED_ITENS WHERE pre_id = @idOld and ite_nr_seq_item = @ordemOld;";
                cmdFb.CommandType = CommandType.Text;
                cmdFb.Transaction = ft;
                foreach (ComandaItens item in itens)
                {
                    cmdFb.Parameters.Clear();
                    cmdFb.Parameters.AddWithValue("@idNew", item.IdComanda);
                    cmdFb.Parameters.AddWithValue("@ordem", item.Ordem);
                    cmdFb.Parameters.AddWithValue("@ref", item.Produto_id_ref);
                    cmdFb.Parameters.AddWithValue("@idOld", idComandaOld);
                    // Example: an item at sequence 3 of tab 10 moved to tab 12 as sequence 1
                    // carries IdComanda 12, Ordem 1 and Observacao "3". With idComandaOld 10, row
                    // (10, 3) is copied as (12, 1). A non-numeric Observacao makes int.Parse
                    // throw.
                    cmdFb.Parameters.AddWithValue("@ordemOld", int.Parse(item.Observacao));
                    await cmdFb.ExecuteNonQueryAsync();
                }
            }
        }

        /// <summary>
        /// Maps rows in the column order of CarregaItensComanda; nullable columns become 0 or an
        /// empty string. The reader is disposed here.
        /// </summary>
        private async Task<List<ComandaItens>> ReadAllAsync(System.Data.Common.DbDataReader reader)
        {
            var itens = new List<ComandaItens>();
            using (reader)
            {
                // Picks the mapping for the same layout whose SELECT was run, since the two
                // queries differ in column count and types.
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {
                    // Sistema 1 and 3 keep the product id as a decimal and money as double.
                    while (await reader.ReadAsync())
                    {
                        // Columns 0 and 1 are read without a null check, so they must be present.
                        // Convert.ToInt64 rounds a fractional id to the nearest integer, ties to
                        // even, and the doubles are narrowed to float. The five trailing arguments
                        // stand in for the fields this layout has no columns for.
                        itens.Add(new ComandaItens(
                            await reader.GetFieldValueAsync<int>(0),
                            await reader.GetFieldValueAsync<int>(1),
                            (await reader.IsDBNullAsync(2) ? 0 : Convert.ToInt64(await reader.GetFieldValueAsync<decimal>(2))),
                            (await reader.IsDBNullAsync(3) ? "" : await reader.GetFieldValueAsync<string>(3)),
                            (await reader.IsDBNullAsync(4) ? 0f : (float)await reader.GetFieldValueAsync<double>(4)),
                            (await reader.IsDBNullAsync(5) ? 0f : (float)await reader.GetFieldValueAsync<double>(5)),
                            (await reader.IsDBNullAsync(6) ? 0f : (float)await reader.GetFieldValueAsync<double>(6)),
                            (await reader.IsDBNullAsync(7) ? 0f : (float)await reader.GetFieldValueAsync<double>(7)),
                            (await reader.IsDBNullAsync(8) ? "" : await reader.GetFieldValueAsync<string>(8)),
                            (await reader.IsDBNullAsync(9) ? "" : await reader.GetFieldValueAsync<string>(9)),
                            (await reader.IsDBNullAsync(10) ? "" : await reader.GetFieldValueAsync<string>(10)),
                            (await reader.IsDBNullAsync(11) ? 0 : await reader.GetFieldValueAsync<int>(11)),
                            (await reader.IsDBNullAsync(12) ? "" : await reader.GetFieldValueAsync<string>(12)),
                            0, 0, "", "", 0));
                    }
                }
                else
                {
                    // Here the product code is an int widened to long, and money arrives as
                    // decimal and is narrowed to float; all eighteen columns are mapped.
                    while (await reader.ReadAsync())
                    {
                        itens.Add(new ComandaItens(
                            await reader.GetFieldValueAsync<int>(0),
                            await reader.GetFieldValueAsync<int>(1),
                            (await reader.IsDBNullAsync(2) ? 0 : await reader.GetFieldValueAsync<int>(2)),
                            (await reader.IsDBNullAsync(3) ? "" : await reader.GetFieldValueAsync<string>(3)),
                            (await reader.IsDBNullAsync(4) ? 0f : (float)await reader.GetFieldValueAsync<decimal>(4)),
                            (await reader.IsDBNullAsync(5) ? 0f : (float)await reader.GetFieldValueAsync<decimal>(5)),
                            (await reader.IsDBNullAsync(6) ? 0f : (float)await reader.GetFieldValueAsync<decimal>(6)),
                            (await reader.IsDBNullAsync(7) ? 0f : (float)await reader.GetFieldValueAsync<decimal>(7)),
                            (await reader.IsDBNullAsync(8) ? "" : await reader.GetFieldValueAsync<string>(8)),
                            (await reader.IsDBNullAsync(9) ? "" : await reader.GetFieldValueAsync<string>(9)),
                            (await reader.IsDBNullAsync(10) ? "" : await reader.GetFieldValueAsync<string>(10)),
                            (await reader.IsDBNullAsync(11) ? 0 : await reader.GetFieldValueAsync<int>(11)),
                            (await reader.IsDBNullAsync(12) ? "" : await reader.GetFieldValueAsync<string>(12)),
                            (await reader.IsDBNullAsync(13) ? 0 : await reader.GetFieldValueAsync<int>(13)),
                            (await reader.IsDBNullAsync(14) ? 0 : await reader.GetFieldValueAsync<int>(14)),
                            (await reader.IsDBNullAsync(15) ? "" : await reader.GetFieldValueAsync<string>(15)),
                            (await reader.IsDBNullAsync(16) ? "" : await reader.GetFieldValueAsync<string>(16)),
                            (await reader.IsDBNullAsync(17) ? 0 : await reader.GetFieldValueAsync<int>(17))));
                    }
                }
            }
            return itens;
        }
    }
}
