/*
 * Loads sellable products from a Firebird database and maps each row to a Produto. Each Carrega
 * method opens its own Conn and picks one of two SQL dialects from
 * Program.AppConfiguration.Sistema: 1 or 3 read TB_PRODUTOS, and any other value reads produtos
 * joined to produtos_lojas for the configured Empresa. The method then binds parameters, opens the
 * connection and hands the reader to ReadAllAsync. ReadAllAsync branches on the same setting to
 * read the column types each dialect returns, so a query and its reader branch must change
 * together. CarregaStopVendaProdutos is separate and returns only the product codes listed in
 * CMD_PROD_NVENDA.
 */
namespace CoreApi.Models;

using CoreApi.Connector;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;


    /// <summary>
    /// A product row as returned to callers; the loading methods read no instance state, so any
    /// instance, even one built with the empty constructor, can call them.
    /// </summary>
    public class Produto
    {
        public Produto()
        { }
        /// <summary>
        /// Barcode comes first here, before the id, and ReadAllAsync passes its values in this
        /// order.
        /// </summary>
        public Produto(string barcode, string id, string descricao, float preco, int idCategoria, int idSubcategoria)
        {
            Barcode = barcode;
            Id = id;
            Descricao = descricao;
            Preco = preco;
            IdCategoria = idCategoria;
            IdSubcategoria = idSubcategoria;
        }
        /// <summary>
        /// Id is a string because one dialect reads a decimal key and the other an integer, and
        /// ReadAllAsync turns both into text.
        /// </summary>
        public String Id { get; set; }
        public String Descricao { get; set; }
        /// <summary>
        /// Price is held as float; ReadAllAsync narrows the database decimal, so a value such as
        /// 10.99 is stored as the nearest float, not exactly.
        /// </summary>
        public float Preco { get; set; }
        public String Barcode { get; set; }
        public int IdCategoria { get; set; }
        public int IdSubcategoria { get; set; }

        
        /// <summary>
        /// Returns the full catalog, ordered by description. With Sistema 1 or 3 only products
        /// whose group has gru_app 'S' are listed. Otherwise a product needs atides 'A' or null,
        /// cmd_app 'S' or null, a group with cmd_app 'S' and a positive preve_go for the configured
        /// company.
        /// </summary>
        public async Task<IEnumerable<Produto>> CarregaProdutos()
        {
        // Logs a millisecond timestamp and the method name before any database work; the other
        // loaders do the same.
        Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +" [CarregaProdutos] Carregando produtos geral");   
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    // Sistema 1 and 3 share the TB_PRODUTOS dialect; every other value falls to
                    // the else branch.
                    if(Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3) ){
                        // The price column takes the promotional price when it is above zero, else
                        // the standard one: promoc 8.50 and padrao 10.00 give 8.50, while promoc 0
                        // gives 10.00. This dialect returns the literal 0 for idsubcategoria.
                        cmdFb.CommandText =
                            "select p.pro_id as id," +
                            "p.pro_descricao as descricao," +
                            "p.pro_grupo as idcategoria," +
                            "case when p.pro_preco_v_promoc>0 then p.pro_preco_v_promoc else p.pro_preco_v_padrao end as preco, " +
                            "p.pro_cod_barra as barcode, " +
                            "0 as idsubcategoria " +
                            "from TB_PRODUTOS p " +
                            " inner join TB_PRODUTOS_GRUPO g on g.gru_id = p.pro_grupo " +
                            " where g.gru_app='S' " +   
                            "order by p.pro_descricao ;";
                    }else{
                        // The barcode comes from the first cod_barr row of the product, passed
                        // through geradvean13 for its DIGITOVERIFICADOR column. A product with no
                        // cod_barr row gets a null barcode, which ReadAllAsync turns into an empty
                        // string. The inner join with produtos_lojas keeps only products that have
                        // a row for the company in @empresa.
                        cmdFb.CommandText =
                            "select p.codipro as id,p.descricao,p.codigru as idcategoria,pl.preve_go as preco,"+
                            "(select first 1 (select DIGITOVERIFICADOR from geradvean13(cb.cod_barr)) from cod_barr cb where cb.codipro = p.codipro) as barcode, p.codisgr as idsubcategoria "+                        
                            "from produtos p inner join produtos_lojas pl on (pl.emp_codigo = @empresa and pl.codipro = p.codipro ) inner join grupos g on (g.codigru = p.codigru) " +                        
                            "where coalesce(p.atides,'A') = @ativo and g.cmd_app='S' and coalesce(p.cmd_app,'S')='S' and pl.preve_go > 0 order by p.descricao";
                    }    
                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;

                    // The @empresa and @ativo names appear only in the second dialect's select,
                    // and they are bound only for Sistema 2 or 4.
                    if (Program.AppConfiguration.Sistema.Equals(2)|| Program.AppConfiguration.Sistema.Equals(4)){
                        cmdFb.Parameters.AddWithValue("@empresa", Program.AppConfiguration.Empresa);
                        cmdFb.Parameters.AddWithValue("@ativo", "A");
                    }
                    
                    // The connection is opened after the command is set up and before the reader
                    // runs. ReadAllAsync builds the whole list before the using blocks dispose the
                    // command and the Conn.
                    conn.fbConnection.Open();
                    
                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        return await ReadAllAsync(reader);
                    }
                    
                }
            }
        }

        /// <summary>
        /// Returns the same catalog as CarregaProdutos, narrowed to groups linked to stock location
        /// id in EMPRESAS_LOC_EST_GRU for the configured company. With Sistema 1 or 3 the select
        /// never uses id, so the result matches the full list.
        /// </summary>
        public async Task<IEnumerable<Produto>> CarregaProdutosByLocalEstoque(int id)
        {
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +" [CarregaProdutosByLocalEstoque] Carregando produtos por Local Estoque IDLOCAL=" + id.ToString() );   
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if(Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3) ){
                        cmdFb.CommandText =
                            "select p.pro_id as id," +
                            "p.pro_descricao as descricao," +
                            "p.pro_grupo as idcategoria," +
                            "case when p.pro_preco_v_promoc>0 then p.pro_preco_v_promoc else p.pro_preco_v_padrao end as preco, " +
                            "p.pro_cod_barra as barcode, " +
                            "0 as idsubcategoria " +
                            "from TB_PRODUTOS p " +
                            " inner join TB_PRODUTOS_GRUPO g on g.gru_id = p.pro_grupo " +
                            " where g.gru_app='S' " +   
                            "order by p.pro_descricao ;";
                    }else{
                        // The extra inner join keeps a product only if its group has a row with
                        // codile equal to @id for the company; a location with no linked groups
                        // yields an empty list.
                        cmdFb.CommandText =
                            "select p.codipro as id,p.descricao,p.codigru as idcategoria,pl.preve_go as preco,"+
                            "(select first 1 (select DIGITOVERIFICADOR from geradvean13(cb.cod_barr)) from cod_barr cb where cb.codipro = p.codipro) as barcode, p.codisgr as idsubcategoria "+                        
                            "from produtos p inner join produtos_lojas pl on (pl.emp_codigo = @empresa and pl.codipro = p.codipro ) inner join grupos g on (g.codigru = p.codigru) " + 
                                                    "INNER JOIN EMPRESAS_LOC_EST_GRU leg ON leg.emp_codigo = @empresa AND leg.codile = @id AND leg.codigru = g.codigru "      + 
                            "where coalesce(p.atides,'A') = @ativo and g.cmd_app='S' and coalesce(p.cmd_app,'S')='S' and pl.preve_go > 0 order by p.descricao";
                    }    
                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;

                    if (Program.AppConfiguration.Sistema.Equals(2)|| Program.AppConfiguration.Sistema.Equals(4)){
                        cmdFb.Parameters.AddWithValue("@empresa", Program.AppConfiguration.Empresa);
                        cmdFb.Parameters.AddWithValue("@ativo", "A");
                        // @id is bound only together with the other second-dialect parameters,
                        // because the first dialect's select has no @id.
                        cmdFb.Parameters.AddWithValue("@id", id);
                    }
                    
                    conn.fbConnection.Open();
                    
                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        return await ReadAllAsync(reader);
                    }
                    
                }
            }
        }
        
        /// <summary>
        /// Returns the products whose code equals id and that pass the same visibility filters as
        /// the full list; an unknown or hidden code gives an empty list.
        /// </summary>
        public async Task<IEnumerable<Produto>> CarregaProdutosById(long id)
        {
        Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +" [CarregaProdutosById] Carregando produtos por Id ID=" + id.ToString() );
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    // pro_id is compared with @produto, which is bound from the long id for every
                    // dialect.
                    if(Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3) ){
                        cmdFb.CommandText = "select p.pro_id as id,p.pro_descricao as descricao,p.pro_grupo as idcategoria,case when p.pro_preco_v_promoc>0 then p.pro_preco_v_promoc else p.pro_preco_v_padrao end as preco, "+
                            " p.pro_cod_barra as barcode, 0 as idsubcategoria "+                         
                            "from TB_PRODUTOS p  inner join TB_PRODUTOS_GRUPO g on g.gru_id = p.pro_grupo  where pro_id = @produto and g.gru_app='S' order by p.pro_descricao ;";
                    }else{
                        // This select has no barcode column, unlike the general list, so ReadAllAsync
                        // leaves the barcode empty.
                        cmdFb.CommandText = "select p.codipro as id,p.descricao,p.codigru as idcategoria,pl.preve_go as preco,p.codisgr as idsubcategoria "+
                            "from produtos p "+
                            "inner join produtos_lojas pl on (pl.emp_codigo = @empresa and pl.codipro = p.codipro ) "+                      
                            "inner join grupos g on g.codigru = p.codigru " +
                            "left join subgrupo sg on (sg.codigru = p.codigru and sg.codisgr = p.codisgr) "+
                             "where p.codipro = @produto and coalesce(p.atides,'A') = @ativo and g.cmd_app='S' and coalesce(p.cmd_app,'S')='S' and pl.preve_go > 0 order by p.descricao";
                    }    
                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;

                    if (Program.AppConfiguration.Sistema.Equals(2)|| Program.AppConfiguration.Sistema.Equals(4)){
                        cmdFb.Parameters.AddWithValue("@empresa", Program.AppConfiguration.Empresa);
                        cmdFb.Parameters.AddWithValue("@ativo", "A");
                    }
                    // @produto appears in both dialects, so it is bound whatever Sistema is set
                    // to.
                    cmdFb.Parameters.AddWithValue("@produto", id);

                    conn.fbConnection.Open();

                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        return await ReadAllAsync(reader);
                    }
                    
                }
            }
        }
        /// <summary>
        /// Returns the products of one group, ordered by description. The Sistema 1 or 3 select
        /// reads TB_PRODUTOS alone with no group join, so gru_app is not checked there. The other
        /// dialect keeps the company, active, cmd_app and price filters.
        /// </summary>
        public async Task<IEnumerable<Produto>> CarregaProdutosCategoria(int categoria_id)
        {
        Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +" [CarregaProdutosCategoria] Carregando produtos por categoria ID=" + categoria_id.ToString() );            
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if(Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3) ){
                        cmdFb.CommandText = "select pro_id as id,pro_descricao as descricao,pro_grupo as idcategoria, "+
                        "case when pro_preco_v_promoc>0 then pro_preco_v_promoc else pro_preco_v_padrao end as preco, "+
                        "pro_cod_barra as barcode, 0 as idsubcategoria "+
                        "from TB_PRODUTOS where pro_grupo = @categoria order by pro_descricao ;";
                    }else{
                        cmdFb.CommandText = "select p.codipro as id,p.descricao,p.codigru as idcategoria,pl.preve_go as preco,p.codisgr as idsubcategoria "+
                        "from produtos p inner join produtos_lojas pl on (pl.emp_codigo = @empresa and pl.codipro = p.codipro) inner join grupos g on g.codigru = p.codigru " + 
                        "left join subgrupo sg on (sg.codigru = p.codigru and sg.codisgr = p.codisgr) "+
                        "where p.codigru = @categoria and coalesce(p.atides,'A') = @ativo and g.cmd_app='S' and coalesce(p.cmd_app,'S')='S' and pl.preve_go > 0 order by p.descricao";
                    }    
                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;

                    if (Program.AppConfiguration.Sistema.Equals(2)|| Program.AppConfiguration.Sistema.Equals(4)){
                        cmdFb.Parameters.AddWithValue("@empresa", Program.AppConfiguration.Empresa);
                        cmdFb.Parameters.AddWithValue("@ativo", "A");
                    }
                    cmdFb.Parameters.AddWithValue("@categoria", categoria_id);

                    conn.fbConnection.Open();
                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        return await ReadAllAsync(reader);
                    }
                    
                }
            }
        }
        public async Task<IEnumerable<Produto>> CarregaProdutosByDescricao(string pesquisa)
        {
        Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +" [CarregaProdutosByDescricao] Carregando produtos por descrição Chave=" + pesquisa );            
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    if(Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3) ){
                        cmdFb.CommandText =
                            "select p.pro_id as id,p.pro_descricao as descricao,p.pro_grupo as idcategoria,case when p.pro_preco_v_promoc>0 then p.pro_preco_v_promoc else p.pro_preco_v_padrao end as preco, "+
                            "p.pro_cod_barra as barcode, 0 as idsubcategoria "+                         
                            "from TB_PRODUTOS p  inner join TB_PRODUTOS_GRUPO g on g.gru_id = p.pro_grupo  where "+
                            "p.pro_descricao like '%' || @produto || '%' and g.gru_app='S' order by p.pro_descricao ;";
                   }else{
                        // The subgrupo left join adds no columns to this select; the barcode is
                        // absent here as well, so the product comes back with an empty barcode.
                        cmdFb.CommandText = "select p.codipro as id,p.descricao,p.codigru as idcategoria,pl.preve_go as preco,p.codisgr as idsubcategoria "+
                            "from produtos p "+
                            "inner join produtos_lojas pl on (pl.emp_codigo = @empresa and pl.codipro = p.codipro ) "+                      
                            "inner join grupos g on g.codigru = p.codigru " +
                            "left join subgrupo sg on (sg.codigru = p.codigru and sg.codisgr = p.codisgr) "+
                            "where p.descricao like '%' || @produto || '%' and coalesce(p.atides,'A') = @ativo and g.cmd_app='S' and coalesce(p.cmd_app,'S')='S' and pl.preve_go > 0 order by p.descricao";
                   }
                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;

                    if (Program.AppConfiguration.Sistema.Equals(2)|| Program.AppConfiguration.Sistema.Equals(4)){
                        cmdFb.Parameters.AddWithValue("@empresa", Program.AppConfiguration.Empresa);
                        cmdFb.Parameters.AddWithValue("@ativo", "A");
                    }
                    cmdFb.Parameters.AddWithValue("@produto", pesquisa);

                    conn.fbConnection.Open();
                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        return await ReadAllAsync(reader);
                    }
                    
                }
            }
        }
        /// <summary>
        /// Drains the reader into a list and disposes it, so callers must not use the reader
        /// afterwards. Sistema 1 or 3 reads id and idcategoria as decimal and the other branch
        /// reads them as int, so each branch is tied to the column types its dialect's selects
        /// deliver.
        /// </summary>
        public async Task<List<Produto>> ReadAllAsync(System.Data.Common.DbDataReader reader)
        {
            var produtos = new List<Produto>();
            using (reader)
            {
                if (Program.AppConfiguration.Sistema.Equals(1) || Program.AppConfiguration.Sistema.Equals(3))
                {
                    while (await reader.ReadAsync())
                    {
                        var id = await reader.GetFieldValueAsync<decimal>(reader.GetOrdinal("id"));
                        // A decimal key such as 123 becomes the text "123".
                        String sId = Convert.ToString(id);
                        var descricao = await reader.GetFieldValueAsync<string>(reader.GetOrdinal("descricao"));
                        var preco = await reader.GetFieldValueAsync<decimal>(reader.GetOrdinal("preco"));
                        float fPreco = (float)preco;
                        var idcategoria = await reader.GetFieldValueAsync<decimal>(reader.GetOrdinal("idCategoria"));
                        // Convert.ToInt32 rounds a fractional decimal to the nearest integer, with
                        // halves going to even, so 2.5 becomes 2; whole group codes pass through
                        // unchanged.
                        int iIdCategoria = Convert.ToInt32(idcategoria);
                        // Column names are looked up through GetOrdinal. Each select must alias
                        // its columns id, descricao, preco, idCategoria, idsubcategoria and
                        // barcode, or this lookup throws.
                        var idsubcategoria = await reader.GetFieldValueAsync<int>(reader.GetOrdinal("idsubcategoria"));
                        // A null barcode becomes an empty string.
                        var barcode = Convert.ToString(reader.GetValue(reader.GetOrdinal("barcode")));
                        produtos.Add(new Produto(barcode,sId, descricao, fPreco, iIdCategoria, idsubcategoria));
                    }
                }
                else
                {
                    // Only the general lists select a barcode column here; the others leave it empty.
                    bool temBarcode = Enumerable.Range(0, reader.FieldCount).Any(i => reader.GetName(i).Equals("barcode", StringComparison.OrdinalIgnoreCase));
                    // temBarcode is computed once before the loop, since the column set is the
                    // same for every row of one reader.
                    while (await reader.ReadAsync())
                    {
                        var id = await reader.GetFieldValueAsync<int>(reader.GetOrdinal("id"));
                        String sId = Convert.ToString(id);
                        var descricao = await reader.GetFieldValueAsync<string>(reader.GetOrdinal("descricao"));
                        var preco = await reader.GetFieldValueAsync<decimal>(reader.GetOrdinal("preco"));
                        float fPreco = (float)preco;
                        var idCategoria = await reader.GetFieldValueAsync<int>(reader.GetOrdinal("idCategoria"));
                        var idsubcategoria = await reader.GetFieldValueAsync<int>(reader.GetOrdinal("idsubcategoria"));
                        var barcode = temBarcode ? Convert.ToString(reader.GetValue(reader.GetOrdinal("barcode"))) : "";
                        produtos.Add(new Produto(barcode,sId, descricao, fPreco, idCategoria, idsubcategoria));
                    }
                }
            }
            // An empty result set returns an empty list, never null.
            return produtos;
        }

        /// <summary>
        /// Static because it touches no product fields. It returns the CODIPRO values from
        /// CMD_PROD_NVENDA in ascending order, with no Sistema branch, and an empty table gives an
        /// empty list.
        /// </summary>
        public static async Task<IEnumerable<int>> CarregaStopVendaProdutos()
        {
            var produtos = new List<int>();
        
            Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +" [CarregaStopVendaProdutos] Carregando produtos proibidos de vender");            
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText = "SELECT CODIPRO FROM CMD_PROD_NVENDA ORDER BY CODIPRO";
                    
                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    conn.fbConnection.Open();    
                    var fdr = await cmdFb.ExecuteReaderAsync();
                    while (await fdr.ReadAsync())
                    {
                        // Each CODIPRO is read as int by position 0, so the select must keep it as
                        // the first column.
                        produtos.Add(await fdr.GetFieldValueAsync<int>(0));
                    }
                    return produtos;
                }
            }
        }
        
        
    }
