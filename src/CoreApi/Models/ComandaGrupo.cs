/*
 * Loads the other open comandas of a group, with their items, and returns one ComandaGrupo per
 * comanda header. CarregaComandaGrupo picks one of two SQL layouts by
 * Program.AppConfiguration.Sistema, binds the group id and the id of the comanda to leave out, and
 * passes the reader to ReadAllAsync. ReadAllAsync walks the joined header-and-item rows, which are
 * sorted by header id and then by item sequence. It starts a new group each time the header id in
 * column 0 changes. ReadAllAsync must make the same Sistema test as the query, because the two
 * layouts differ in column types and column count.
 */
using CoreApi.Connector;
using FirebirdSql.Data.FirebirdClient;

namespace CoreApi.Models
{
    /// <summary>
    /// Pairs one comanda header with the list of its items. The constructor stores the list
    /// reference it is given, so the caller must not reuse that list afterwards.
    /// </summary>
    public class ComandaGrupo
    {
        public ComandaGrupo()
        {

        }
        public ComandaGrupo(Comanda cmdAtual, List<ComandaItens> cmdItens)
        {
            this.Comanda = cmdAtual;
            this.ComandaItens = cmdItens;

        }

        public Comanda Comanda { get; set; }

        public List<ComandaItens> ComandaItens { get; set; }


        /// <summary>
        /// Returns the open comandas of group idGrupo, leaving out idComandaAtual, each with its
        /// items. If no rows match, the list is empty.
        /// </summary>
        public async Task<IEnumerable<ComandaGrupo>> CarregaComandaGrupo(int idGrupo, int idComandaAtual)
        {
            // Writes a timestamped trace line, with milliseconds, to the console before querying.
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") + "[CarregaComandaGrupo(int idGrupo)] Carregando a ComandaGrupo IDGRUPO[" + idGrupo + "]");
            // Both layouts return the header columns first (0 to 12) and the item columns after
            // them (13 onward), sorted by header id and then item sequence. ReadAllAsync depends
            // on that order.
            using (var conn = new Conn())
            using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
            {
                

                     // Sistema 1 and 3 headers have no parent reference, so there the group is the
                     // open tab whose own id equals the group id, unless it is the current tab.
                     if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                        cmdFb.CommandText = "SELECT " +
                                                "pd.pre_id,pd.pre_nr_dav_pedido,pd.pre_data_emissao,pd.ven_id,pd.cli_id,pd.pre_sub_total,pd.pre_desconto,pd.pre_vlr_total,pd.pre_flag_c,pd.pre_flag_p,pd.pre_md5 as flag_usu,0 as idcomandapai, 0 as numerocomandapai, " +
                                                "ite.pre_id,ite.ite_nr_seq_item,ite.pro_id,ite.ite_descricao,ite.ite_quantidade,ite.ite_preco_unit,ite.ite_desconto,ite.ite_vlr_total,ite.ite_flag_c,ite.ite_observacao,ite.ite_flag_i,ite.ite_nr_seq_ref,ite.ite_md5 " +
                                            "FROM TB_PVENDA_DAVPED pd " +
                                                "inner join TB_PVENDA_DAVPED_ITENS ite on ite.pre_id = pd.pre_id " +
                                                "where pd.pre_id = @id and pd.pre_id <> @idatual and pd.pre_flag_p ='N' and pd.pre_flag_c = 'N' and pd.pre_tpo_dav_pedido = 'C' ORDER BY pd.pre_id,ite.ite_nr_seq_item ;";             
                     else
                        cmdFb.CommandText = "SELECT " +
                                                "cc.cmd_id,cc.numero,cc.data,cc.vdd_codigo,cc.cli_codigo,cc.subtotal,cc.desconto,cc.valor_total,  " +
                                                "cc.flag_c,cc.flag_p,cc.flag_usu,cc.cmd_id_ref,ccPai.numero as numeropai, " +
                                                "ci.CMD_ID,ci.MOVINCR,ci.CODIPRO,P.descricao,ci.QUANT,ci.PRECO_UN,ci.DESCONTO,ci.VALOR_TOTAL," +
                                                "ci.FLAG_C,ci.OBSERVACAO,ci.FLAG_I, ci.MOVINCR_REF,ci.MD5,ci.local_estoque,ci.vdd_codigo,v.vdd_nome,ci.hora,ci.cmd_imp_grupo   " +
                                            "FROM COMANDA_CAB cc " +
                                                "LEFT JOIN COMANDA_CAB ccPai on ccPai.cmd_id = cc.cmd_id_ref " +
                                                "LEFT JOIN COMANDA_ITENS ci on ci.cmd_id = cc.cmd_id " +
                                                "LEFT JOIN VENDEDORES V on V.vdd_codigo = ci.vdd_codigo " +
                                                "inner join PRODUTOS P on P.codipro = ci.codipro " +
                                            "WHERE cc.cmd_id_ref = @id and cc.cmd_id <> @idatual and ((cc.flag_p<>'*') or (cc.flag_p is null)) and  ((cc.flag_c<>'*') or (cc.flag_c is null)) and " +
                                                "((cc.fat_antec<>'S') or (cc.fat_antec is null)) ORDER BY cc.cmd_id,ci.movincr ;";
            

                // In the other layout the group is every comanda whose cmd_id_ref equals the group
                // id. It skips the current comanda and those with flag_p or flag_c set to '*' or
                // fat_antec set to 'S'; a null flag counts as not set. PRODUTOS is inner joined on
                // the item's product code, so a header with no items yields no rows and so no
                // group.
                cmdFb.CommandType = System.Data.CommandType.Text;
                cmdFb.Connection = conn.fbConnection;
                cmdFb.Parameters.Clear();
                cmdFb.Parameters.AddWithValue("@id", idGrupo);
                cmdFb.Parameters.AddWithValue("@idatual", idComandaAtual);

                // The reader is consumed and disposed inside ReadAllAsync before the using blocks
                // close the command and the connection.
                conn.fbConnection.Open();

                var dataReader = await cmdFb.ExecuteReaderAsync();
                return await ReadAllAsync(dataReader);
            }
        }
        /// <summary>
        /// Turns flat rows into ComandaGrupo objects. idComanda holds the header id of the group
        /// being filled (0 before the first row), cmdAtual holds its header and cmdItens its items.
        /// For example, rows with ids 7, 7, 9 give a group for 7 with two items once 9 appears,
        /// then a group for 9 with one item after the loop.
        /// </summary>
        private async Task<List<ComandaGrupo>> ReadAllAsync(
        System.Data.Common.DbDataReader reader)
        {
            List<ComandaGrupo> comandasGrupo= new List<ComandaGrupo>();
            int idComanda = 0;
            Comanda cmdAtual = new Comanda();

            List<ComandaItens> cmdItens = new List<ComandaItens>();

            using (reader)
            {
                // The layout test is made once, outside the loop. It must match the test in
                // CarregaComandaGrupo, because the two branches read different types and column
                // counts.
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {

                    while (await reader.ReadAsync())
                    {
                        
                        // A change of header id marks the start of a new comanda. This relies on
                        // the query ordering rows by header id; unordered rows would split one
                        // comanda into several groups.
                        if (reader.GetFieldValue<int>(0) != idComanda)
                        {
                            // The previous group is added only if one was started, which idComanda
                            // > 0 shows because 0 is the starting value. A fresh list is needed
                            // because the stored group keeps a reference to the old list, so
                            // clearing and reusing it would change that group's items.
                            if (idComanda > 0)
                            {
                                comandasGrupo.Add(new ComandaGrupo(cmdAtual, cmdItens));
                                cmdItens = new List<ComandaItens>();
                            }

                           int id = reader.GetFieldValue<int>(0);
                           int numero =  reader.GetFieldValue<int>(1);
                           System.DateTime data = reader.GetFieldValue<System.DateTime>(2);
                            // Nullable header columns become 0 for numbers and an empty string for
                            // text, so Comanda never receives DBNull.
                            int idVendedor;
                            if (!await reader.IsDBNullAsync(3))
                                idVendedor = reader.GetFieldValue<int>(3);
                            else
                                idVendedor = 0;
                            int idCliente;
                            if (!await reader.IsDBNullAsync(4))
                                idCliente = reader.GetFieldValue<int>(4);
                            else
                                idCliente = 0;
                            // This layout returns money as double, and the value is narrowed to
                            // float for Comanda.
                            float subtotal;
                            if (!await reader.IsDBNullAsync(5))
                                subtotal =(float) reader.GetFieldValue<double>(5);
                            else
                                subtotal = 0;

                            float descontoGeral;
                            if (!await reader.IsDBNullAsync(6))
                                descontoGeral =(float) reader.GetFieldValue<double>(6);
                            else
                                descontoGeral = 0;


                            float valorTotal;
                            if (!await reader.IsDBNullAsync(7))
                                valorTotal = (float)reader.GetFieldValue<double>(7);
                            else
                                valorTotal = 0;
                            string flag_c;
                            if (!await reader.IsDBNullAsync(8))
                                flag_c = reader.GetFieldValue<string>(8);
                            else
                                flag_c = "";
                            string flag_p;
                            if (!await reader.IsDBNullAsync(9))
                                flag_p = reader.GetFieldValue<string>(9);
                            else
                                flag_p = "";
                            // In this layout column 10 is pd.pre_md5 under the alias flag_usu. It
                            // fills the position the other layout fills with cc.flag_usu.
                            string travada;
                            if (!await reader.IsDBNullAsync(10))
                                travada = reader.GetFieldValue<string>(10);
                            else
                                travada = "";
                            // Columns 11 and 12 are literal zeros in this query, so both parent
                            // values are always 0 here.
                            int idComandaPai;
                            if (!await reader.IsDBNullAsync(11))
                                idComandaPai = reader.GetFieldValue<int>(11);
                            else
                                idComandaPai= 0;
                            int nroComandaPai;
                            if (!await reader.IsDBNullAsync(12))
                                nroComandaPai = reader.GetFieldValue<int>(12);
                            else
                                nroComandaPai = 0;



                             cmdAtual = new Comanda(id, numero, data,
                                                                      idVendedor, idCliente, subtotal,           
                                                                      descontoGeral, valorTotal,
                                                                        flag_c,flag_p, travada,idComandaPai,nroComandaPai);

                            // Remembers the header just built, so later rows with the same id only
                            // add items.
                            idComanda = cmdAtual.Id;


                        }


                        // Every row, including the first row of a header, adds one item from the
                        // item part of the join (columns 13 onward).
                        int idComandaItem = reader.GetFieldValue<int>(13);
                        int movIncr = reader.GetFieldValue<int>(14);
                        // The product code comes back as a decimal here and is converted to a
                        // 64-bit integer. Convert.ToInt64 rounds a fraction to the nearest even
                        // integer, so 2.5 becomes 2.
                        long codigoProduto = System.Convert.ToInt64(reader.GetFieldValue<decimal>(15)); //CODIPRO
                        string descricao;
                        if (!await reader.IsDBNullAsync(16))
                            descricao = reader.GetFieldValue<string>(16);
                        else
                            descricao = "";
                        // Quantity, unit price and item total are expected to be non-null. Unlike
                        // the columns around them, they are read without a DBNull test.
                        float quantidade = (float)reader.GetFieldValue<double>(17);
                        float precoUnitario = (float)reader.GetFieldValue<double>(18);
                        float descontoItem;
                        if (!await reader.IsDBNullAsync(19))
                            descontoItem = (float)reader.GetFieldValue<double>(19);
                        else
                            descontoItem = 0;
                        float valorTotalItem = (float)reader.GetFieldValue<double>(20);
                        string flagCItem;
                        if (!await reader.IsDBNullAsync(21))
                            flagCItem = reader.GetFieldValue<string>(21);
                        else
                            flagCItem = "";
                        string observacao;
                        if (!await reader.IsDBNullAsync(22))
                            observacao = reader.GetFieldValue<string>(22);
                        else
                            observacao = "";
                        string flagI;
                        if (!await reader.IsDBNullAsync(23))
                            flagI = reader.GetFieldValue<string>(23);
                        else
                            flagI = "";
                        int movIncrRef;
                        if (!await reader.IsDBNullAsync(24))
                            movIncrRef = reader.GetFieldValue<int>(24);
                        else
                            movIncrRef = 0;
                        string md5;
                        if (!await reader.IsDBNullAsync(25))
                            md5 = reader.GetFieldValue<string>(25);
                        else
                            md5 = "";

                        // This layout has no stock location, item seller, seller name, time or
                        // print-group columns, so those arguments are passed as 0 or empty
                        // strings.
                        cmdItens.Add(new ComandaItens(idComandaItem, movIncr, codigoProduto, descricao,
                                                      quantidade, precoUnitario, descontoItem, valorTotalItem,
                                                      flagCItem, observacao, flagI, movIncrRef, md5,
                                                      0, 0, "", "", 0));

                    }
                    }
                else
                {
                    // Groups rows the same way as the branch above. This layout reads money as
                    // decimal, reads the product code as int, and reads five more item columns (26
                    // to 30).
                    while (await reader.ReadAsync())
                    {
                        
                        if (reader.GetFieldValue<int>(0) != idComanda)
                        {
                            if (idComanda > 0)
                            {
                                comandasGrupo.Add(new ComandaGrupo(cmdAtual, cmdItens));
                                cmdItens = new List<ComandaItens>();
                            }

                           int id = reader.GetFieldValue<int>(0);
                           int numero =  reader.GetFieldValue<int>(1);
                           System.DateTime data = reader.GetFieldValue<System.DateTime>(2);
                            int idVendedor;
                            if (!await reader.IsDBNullAsync(3))
                                idVendedor = reader.GetFieldValue<int>(3);
                            else
                                idVendedor = 0;
                            int idCliente;
                            if (!await reader.IsDBNullAsync(4))
                                idCliente = reader.GetFieldValue<int>(4);
                            else
                                idCliente = 0;
                            // Decimal header amounts are narrowed to float for Comanda.
                            float subtotal;
                            if (!await reader.IsDBNullAsync(5))
                                subtotal =(float) reader.GetFieldValue<decimal>(5);
                            else
                                subtotal = 0;

                            float descontoGeral;
                            if (!await reader.IsDBNullAsync(6))
                                descontoGeral =(float) reader.GetFieldValue<decimal>(6);
                            else
                                descontoGeral = 0;


                            float valorTotal;
                            if (!await reader.IsDBNullAsync(7))
                                valorTotal = (float)reader.GetFieldValue<decimal>(7);
                            else
                                valorTotal = 0;
                            string flag_c;
                            if (!await reader.IsDBNullAsync(8))
                                flag_c = reader.GetFieldValue<string>(8);
                            else
                                flag_c = "";
                            string flag_p;
                            if (!await reader.IsDBNullAsync(9))
                                flag_p = reader.GetFieldValue<string>(9);
                            else
                                flag_p = "";
                            string travada;
                            if (!await reader.IsDBNullAsync(10))
                                travada = reader.GetFieldValue<string>(10);
                            else
                                travada = "";
                            // Column 11 is cmd_id_ref here. Column 12 comes from the LEFT JOIN to
                            // the parent header, so it is null when no header has the referenced
                            // id, which gives 0.
                            int idComandaPai;
                            if (!await reader.IsDBNullAsync(11))
                                idComandaPai = reader.GetFieldValue<int>(11);
                            else
                                idComandaPai= 0;
                            int nroComandaPai;
                            if (!await reader.IsDBNullAsync(12))
                                nroComandaPai = reader.GetFieldValue<int>(12);
                            else
                                nroComandaPai = 0;



                             cmdAtual = new Comanda(id, numero, data,
                                                                      idVendedor, idCliente, subtotal,           
                                                                      descontoGeral, valorTotal,
                                                                        flag_c,flag_p, travada,idComandaPai,nroComandaPai);

                            idComanda = cmdAtual.Id;


                        }

                       
                        int idComandaItem = reader.GetFieldValue<int>(13);
                        int movIncr = reader.GetFieldValue<int>(14);
                        // The product code arrives as int and is widened to long to match the
                        // other layout.
                        long codigoProduto = reader.GetFieldValue<int>(15); //CODIPRO
                        string descricao;
                        if (!await reader.IsDBNullAsync(16))
                            descricao = reader.GetFieldValue<string>(16);
                        else
                            descricao = "";
                        float quantidade = (float)reader.GetFieldValue<decimal>(17);
                        float precoUnitario = (float)reader.GetFieldValue<decimal>(18);
                        float descontoItem;
                        if (!await reader.IsDBNullAsync(19))
                            descontoItem = (float)reader.GetFieldValue<decimal>(19);
                        else
                            descontoItem = 0;
                        float valorTotalItem = (float)reader.GetFieldValue<decimal>(20);
                        string flagCItem;
                        if (!await reader.IsDBNullAsync(21))
                            flagCItem = reader.GetFieldValue<string>(21);
                        else
                            flagCItem = "";
                        string observacao;
                        if (!await reader.IsDBNullAsync(22))
                            observacao = reader.GetFieldValue<string>(22);
                        else
                            observacao = "";
                        string flagI;
                        if (!await reader.IsDBNullAsync(23))
                            flagI = reader.GetFieldValue<string>(23);
                        else
                            flagI = "";
                        int movIncrRef;
                        if (!await reader.IsDBNullAsync(24))
                            movIncrRef = reader.GetFieldValue<int>(24);
                        else
                            movIncrRef = 0;
                        string md5;
                        if (!await reader.IsDBNullAsync(25))
                            md5 = reader.GetFieldValue<string>(25);
                        else
                            md5 = "";
                        // Columns 26 to 30 exist only in this layout. The seller name comes from a
                        // LEFT JOIN on the item's seller code, so an item without a matching
                        // seller gets an empty name.
                        int localEstoque;
                        if (!await reader.IsDBNullAsync(26))
                            localEstoque = reader.GetFieldValue<int>(26);
                        else
                            localEstoque = 0;
                        int idVendedorItem;
                        if (!await reader.IsDBNullAsync(27))
                            idVendedorItem = reader.GetFieldValue<int>(27);
                        else
                            idVendedorItem = 0;
                        string nomeVendedor;
                        if (!await reader.IsDBNullAsync(28))
                            nomeVendedor = reader.GetFieldValue<string>(28);
                        else
                            nomeVendedor = "";
                        string hora;
                        if (!await reader.IsDBNullAsync(29))
                            hora = reader.GetFieldValue<string>(29);
                        else
                            hora = "";
                        int impGrupo;
                        if (!await reader.IsDBNullAsync(30))
                            impGrupo = reader.GetFieldValue<int>(30);
                        else
                            impGrupo = 0;

                        // Unlike the other layout, the item receives stock location, seller,
                        // seller name, time and print group from the row.
                        cmdItens.Add(new ComandaItens(idComandaItem, movIncr, codigoProduto, descricao,
                                                      quantidade, precoUnitario, descontoItem, valorTotalItem,
                                                      flagCItem, observacao, flagI, movIncrRef, md5,
                                                      localEstoque, idVendedorItem, nomeVendedor, hora, impGrupo));
                }

                    
                    }
                    
                


                    // After the loop the last group is still pending and is added here. If the
                    // reader returned no rows, cmdItens is empty, so the method returns an empty
                    // list rather than a group holding the blank Comanda created at the start.
                    if (cmdItens.Count > 0)
                          {
                          comandasGrupo.Add(new ComandaGrupo(cmdAtual, cmdItens));
                          }
            }

                // The list holds one group per distinct header id, in the order the query returned
                // them.
                return comandasGrupo;
        }


        
    }
}
