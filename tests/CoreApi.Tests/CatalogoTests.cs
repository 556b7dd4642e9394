/*
 * Each test chooses a Sistema layout, seeds rows with Executa into tables the BancoTeste
 * constructor has just emptied, calls one catalogue loader, and compares its result, flattened
 * into strings or tuples, with fixed values. Several tests switch Sistema halfway through to check
 * a second table layout. Changes to Program.AppConfiguration do not leak between tests, because
 * the base constructor reloads it from appsettings.json before each one.
 */
using CoreApi.Models;
using Xunit;

namespace CoreApi.Tests;

/// <summary>The catalogue jobs: settings, payment methods, stock locations, subcategories and products.</summary>
public class CatalogoTests : BancoTeste
{
    [Fact]
    public async Task ConfigDoLayoutTbUnidadeJuntaOsAjustes()
    {
        Sistema(1);
        // Clears these two settings to check the fallbacks the test expects: an empty Ambientes
        // and a HabilitaQrCode of "N".
        Program.AppConfiguration.Ambientes = null;
        Program.AppConfiguration.HabilitaQrCode = null;
        Executa("INSERT INTO TB_UNIDADE (UNI_ID, UNI_NOME) VALUES (1, 'Loja Centro')");
        Executa("INSERT INTO TB_PRODUTOS_GRUPO (GRU_ID, GRU_APP) VALUES (1, 'N')");

        var config = await new Config().CarregaConfig();
        // With the only group marked 'N', FlagCategorias is expected to be "N", and the company
        // name comes from TB_UNIDADE.
        Assert.Equal((100, 1, "Loja Centro", 1, "N"), (config.QtdComandas, config.IdEmpresa, config.NomeEmpresa, config.Sistema, config.FlagCategorias));
        Assert.Empty(config.Ambientes);
        Assert.Equal("N", config.HabilitaQrCode);

        // Adding a single group marked 'S' is expected to turn FlagCategorias to "S" on the next
        // load.
        Executa("INSERT INTO TB_PRODUTOS_GRUPO (GRU_ID, GRU_APP) VALUES (2, 'S')");
        Assert.Equal("S", (await new Config().CarregaConfig()).FlagCategorias);
    }

    [Fact]
    public async Task ConfigDoLayoutConfVdaLeAEmpresaConfigurada()
    {
        Sistema(2);
        Executa("INSERT INTO CONF_VDA (QTD_COMANDA_AUTOSERV) VALUES (30)");
        Executa("INSERT INTO EMPRESAS (EMP_CODIGO, EMP_FANTASIA) VALUES (1, 'Bar do Centro')");
        Executa("INSERT INTO EMPRESAS (EMP_CODIGO, EMP_FANTASIA) VALUES (2, 'Outra')");

        var config = await new Config().CarregaConfig();
        // QtdComandas 30 comes from CONF_VDA, and of the two companies only code 1 is expected.
        Assert.Equal((30, 1, "Bar do Centro", 2, "S", "N"), (config.QtdComandas, config.IdEmpresa, config.NomeEmpresa, config.Sistema, config.FlagCategorias, config.PesquisaPorCodigo));
        Assert.Equal(new[] { "Salao" }, config.Ambientes);

        // A broken connection string is expected to make CarregaConfig return null rather than
        // throw.
        Program.AppConfiguration.StringConexao += "x";
        Assert.Null(await new Config().CarregaConfig());
    }

    [Fact]
    public async Task FormasDePagamentoSoOsCodigosConfiguradosEmOrdem()
    {
        Sistema(2);
        // Codes go in as 4, 2, 1 in both payment tables, with " TB" appended to the
        // TB_FINALIZADORAS names so the two sources can be told apart.
        foreach (var (codigo, nome) in new[] { (4, "Cartao"), (2, "Cheque"), (1, "Dinheiro") })
        {
            Executa("INSERT INTO PDVFIN (FINCODIG, FINNOME) VALUES (@p0, @p1)", codigo, nome);
            Executa("INSERT INTO TB_FINALIZADORAS (FIN_ID, FIN_NOME) VALUES (@p0, @p1)", codigo, nome + " TB");
        }
        var formas = await new FormaPagamento().CarregaFormaPagamentos();
        // Only 1 and 4 are expected, in ascending code order; code 2 is left out as not
        // configured.
        Assert.Equal(new[] { "1 Dinheiro", "4 Cartao" }, formas.Select(f => f.Id + " " + f.Nome));

        Sistema(3);
        formas = await new FormaPagamento().CarregaFormaPagamentos();
        Assert.Equal(new[] { "1 Dinheiro TB", "4 Cartao TB" }, formas.Select(f => f.Id + " " + f.Nome));
    }

    [Fact]
    public async Task ItensDeFormaDePagamentoSoDaEmpresaConfigurada()
    {
        Sistema(4);
        // The rows are: company 1 with code 4, company 2 with code 4, and company 1 with code 2.
        Executa("INSERT INTO PDVFII (EMP_CODIGO, FINCODIG, FIIITEM, FIIDESCR, FIICODIG) VALUES (1, 4, 1, 'Visa', 4)");
        Executa("INSERT INTO PDVFII (EMP_CODIGO, FINCODIG, FIIITEM, FIIDESCR, FIICODIG) VALUES (2, 4, 2, 'Master outra loja', 4)");
        Executa("INSERT INTO PDVFII (EMP_CODIGO, FINCODIG, FIIITEM, FIIDESCR, FIICODIG) VALUES (1, 2, 3, 'Cheque pre', 2)");

        var itens = await new FormaPagamentoItem().CarregaItemFormaPagamentos();
        // Only the first row is expected, since the second belongs to company 2 and the third to
        // code 2.
        Assert.Equal(new[] { "1 Visa 4" }, itens.Select(i => i.Id + " " + i.Nome + " " + i.IdFormaPagamento));

        Sistema(3);
        Executa("INSERT INTO TB_FINALIZADORAS (FIN_ID, FIN_NOME) VALUES (4, 'Cartao')");
        Executa("INSERT INTO TB_FINALIZADORAS (FIN_ID, FIN_NOME) VALUES (2, 'Cheque')");
        Executa("INSERT INTO TB_FINALIZADORAS (FIN_ID, FIN_NOME) VALUES (1, 'Dinheiro')");
        itens = await new FormaPagamentoItem().CarregaItemFormaPagamentos();
        // Under Sistema 3 the items come from TB_FINALIZADORAS, each with its own code as both Id
        // and IdFormaPagamento, and code 2 is again absent.
        Assert.Equal(new[] { "1 Dinheiro 1", "4 Cartao 4" }, itens.Select(i => i.Id + " " + i.Nome + " " + i.IdFormaPagamento));
    }

    [Fact]
    public async Task LocaisDeEstoqueDaEmpresaConfigurada()
    {
        Sistema(2);
        Executa("INSERT INTO EMPRESAS_LOC_ESTOQUE (EMP_CODIGO, CODILE, DESCRILE) VALUES (1, 7, 'Cozinha')");
        Executa("INSERT INTO EMPRESAS_LOC_ESTOQUE (EMP_CODIGO, CODILE, DESCRILE) VALUES (1, 3, 'Bar')");
        Executa("INSERT INTO EMPRESAS_LOC_ESTOQUE (EMP_CODIGO, CODILE, DESCRILE) VALUES (2, 1, 'Outra loja')");

        var locais = await new LocalEstoque().CarregaLocalEstoque();
        // Expected sorted by code, 3 before 7, with company 2's location left out.
        Assert.Equal(new[] { "3 Bar", "7 Cozinha" }, locais.Select(l => l.Id + " " + l.Nome));
    }

    /// <summary>
    /// Groups 10 (enabled for the app) and 20 (not), stock location 5 of company 1 linked to
    /// group 10, and products: active, active by default, inactive, not for the app, unpriced,
    /// priced only at company 2, and one in group 20.
    /// </summary>
    private static void CatalogoLayoutProdutos()
    {
        Executa("INSERT INTO GRUPOS (CODIGRU, CMD_APP) VALUES (10, 'S')");
        Executa("INSERT INTO GRUPOS (CODIGRU, CMD_APP) VALUES (20, 'N')");
        Executa("INSERT INTO SUBGRUPO (CODIGRU, CODISGR, NOMESGR) VALUES (10, 1, 'Sucos')");
        Executa("INSERT INTO SUBGRUPO (CODIGRU, CODISGR, NOMESGR) VALUES (10, 2, 'Cervejas')");
        Executa("INSERT INTO SUBGRUPO (CODIGRU, CODISGR, NOMESGR) VALUES (10, 3, 'Inativos')");
        Executa("INSERT INTO SUBGRUPO (CODIGRU, CODISGR, NOMESGR) VALUES (20, 1, 'Outro grupo')");
        Executa("INSERT INTO EMPRESAS_LOC_EST_GRU (EMP_CODIGO, CODILE, CODIGRU) VALUES (1, 5, 10)");
        Executa("INSERT INTO EMPRESAS_LOC_EST_GRU (EMP_CODIGO, CODILE, CODIGRU) VALUES (2, 6, 10)");
        // Product 2 leaves ATIDES and CMD_APP null, so these tuple fields are nullable; Executa
        // binds a null as DBNull.
        var produtos = new (int id, string descricao, int grupo, int sub, string? atides, string? app, decimal? preco, int empresa)[]
        {
            (1, "Suco de laranja", 10, 1, "A", "S", 8.50m, 1),
            (2, "Chopp", 10, 2, null, null, 12.00m, 1),
            (3, "Suco antigo", 10, 3, "D", "S", 5.00m, 1),
            (4, "Suco interno", 10, 1, "A", "N", 5.00m, 1),
            (5, "Suco sem preco", 10, 1, "A", "S", 0m, 1),
            (6, "Suco de outra loja", 10, 1, "A", "S", 9.00m, 2),
            (7, "Agua de outro grupo", 20, 1, "A", "S", 3.00m, 1),
        };
        foreach (var p in produtos)
        {
            Executa("INSERT INTO PRODUTOS (CODIPRO, DESCRICAO, CODIGRU, CODISGR, ATIDES, CMD_APP) VALUES (@p0, @p1, @p2, @p3, @p4, @p5)", p.id, p.descricao, p.grupo, p.sub, p.atides, p.app);
            // Each product gets one price row at the company in its tuple, so product 6 has a
            // price only at company 2.
            Executa("INSERT INTO PRODUTOS_LOJAS (EMP_CODIGO, CODIPRO, PREVE_GO) VALUES (@p0, @p1, @p2)", p.empresa, p.id, p.preco);
        }
        Executa("INSERT INTO COD_BARR (COD_BARR, CODIPRO) VALUES ('400638133393', 1)");
    }

    [Fact]
    public async Task SubcategoriasSoComGrupoEProdutoHabilitados()
    {
        Sistema(2);
        CatalogoLayoutProdutos();

        var todas = await new SubCategoria().CarregaSubCategorias();
        // Expected ordered by name, Cervejas before Sucos. Inativos, whose only product is
        // inactive, is absent, and so is the subgroup of group 20.
        Assert.Equal(new[] { "10/2 Cervejas", "10/1 Sucos" }, todas.Select(s => s.IdCategoria + "/" + s.Id + " " + s.Nome));

        var doLocal = await new SubCategoria().CarregaSubCategoriasByLocalEStoque(5);
        Assert.Equal(todas.Select(s => s.Nome), doLocal.Select(s => s.Nome));
        // Location 6 is linked to group 10 only at company 2, so it yields nothing.
        Assert.Empty(await new SubCategoria().CarregaSubCategoriasByLocalEStoque(6));
    }

    [Fact]
    public async Task ProdutosDoLayoutProdutosSoAtivosComPrecoEHabilitados()
    {
        Sistema(4);
        CatalogoLayoutProdutos();
        string Texto(IEnumerable<Produto> lista) => string.Join("; ", lista.Select(p => $"{p.Id} {p.Descricao} {p.Preco} {p.IdCategoria}/{p.IdSubcategoria}"));

        // Of the seven products, only 1 and 2 are expected: 3 is inactive, 4 is not for the app, 5
        // is priced at 0, 6 is priced only at company 2, and 7 is in group 20. They come ordered
        // by description, and 8.50 prints as 8.5.
        Assert.Equal("2 Chopp 12 10/2; 1 Suco de laranja 8.5 10/1", Texto(await new Produto().CarregaProdutos()));
        Assert.Equal("2 Chopp 12 10/2; 1 Suco de laranja 8.5 10/1", Texto(await new Produto().CarregaProdutosByLocalEstoque(5)));
        Assert.Empty(await new Produto().CarregaProdutosByLocalEstoque(6));
        Assert.Equal("1 Suco de laranja 8.5 10/1", Texto(await new Produto().CarregaProdutosById(1)));
        // Asking for the inactive product 3 by id gives an empty list.
        Assert.Empty(await new Produto().CarregaProdutosById(3));
        Assert.Equal("2 Chopp 12 10/2; 1 Suco de laranja 8.5 10/1", Texto(await new Produto().CarregaProdutosCategoria(10)));
        Assert.Empty(await new Produto().CarregaProdutosCategoria(20));
        // The search text matches inside the description, not only at its start.
        Assert.Equal("1 Suco de laranja 8.5 10/1", Texto(await new Produto().CarregaProdutosByDescricao("uco")));
        // Chopp, which has no COD_BARR row, gets an empty Barcode.
        Assert.Equal(new[] { "", "1" }, (await new Produto().CarregaProdutos()).Select(p => p.Barcode));
    }

    [Fact]
    public async Task ProdutosDoLayoutTbProdutosUsamOPrecoPromocionalQuandoMaiorQueZero()
    {
        Sistema(1);
        Executa("INSERT INTO TB_PRODUTOS_GRUPO (GRU_ID, GRU_APP) VALUES (1, 'S')");
        Executa("INSERT INTO TB_PRODUTOS_GRUPO (GRU_ID, GRU_APP) VALUES (2, 'N')");
        Executa("INSERT INTO TB_PRODUTOS (PRO_ID, PRO_DESCRICAO, PRO_GRUPO, PRO_PRECO_V_PADRAO, PRO_PRECO_V_PROMOC, PRO_COD_BARRA) VALUES (15, 'Pastel', 1, 9.00, 7.50, '789')");
        Executa("INSERT INTO TB_PRODUTOS (PRO_ID, PRO_DESCRICAO, PRO_GRUPO, PRO_PRECO_V_PADRAO, PRO_PRECO_V_PROMOC) VALUES (16, 'Coxinha', 1, 6.00, 0)");
        Executa("INSERT INTO TB_PRODUTOS (PRO_ID, PRO_DESCRICAO, PRO_GRUPO, PRO_PRECO_V_PADRAO, PRO_PRECO_V_PROMOC) VALUES (17, 'Pastel de fora', 2, 4.00, 0)");
        string Texto(IEnumerable<Produto> lista) => string.Join("; ", lista.Select(p => $"{p.Id} {p.Descricao} {p.Preco} {p.IdCategoria}/{p.IdSubcategoria} '{p.Barcode}'"));

        // Pastel's promotional 7.50 replaces its 9.00, while Coxinha's promotional 0 keeps 6.00.
        // Pastel de fora, in group 2 marked 'N', is absent. This layout has no subcategory, shown
        // as 0, and a missing bar code shows as an empty string.
        Assert.Equal("16 Coxinha 6 1/0 ''; 15 Pastel 7.5 1/0 '789'", Texto(await new Produto().CarregaProdutos()));
        // Under this layout the stock location plays no part: location 99 gives the same list as
        // loading everything.
        Assert.Equal(Texto(await new Produto().CarregaProdutos()), Texto(await new Produto().CarregaProdutosByLocalEstoque(99)));
        Assert.Equal("15 Pastel 7.5 1/0 '789'", Texto(await new Produto().CarregaProdutosById(15)));
        Assert.Empty(await new Produto().CarregaProdutosById(17));
        Assert.Equal("16 Coxinha 6 1/0 ''; 15 Pastel 7.5 1/0 '789'", Texto(await new Produto().CarregaProdutosCategoria(1)));
        Assert.Equal("15 Pastel 7.5 1/0 '789'", Texto(await new Produto().CarregaProdutosByDescricao("Past")));
    }

    [Fact]
    public async Task ProdutosProibidosDeVenderEmOrdem()
    {
        Executa("INSERT INTO CMD_PROD_NVENDA (CODIPRO) VALUES (9)");
        Executa("INSERT INTO CMD_PROD_NVENDA (CODIPRO) VALUES (3)");

        // Sets no Sistema and expects the codes in ascending order, even though they were inserted
        // as 9 then 3.
        Assert.Equal(new[] { 3, 9 }, await Produto.CarregaStopVendaProdutos());
    }
}
