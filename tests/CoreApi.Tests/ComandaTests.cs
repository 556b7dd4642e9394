/*
 * Exercises the tab operations of Comanda, ComandaItens, ComandaGrupo and ComandaFormaPagamento
 * against the database that BancoTeste provides, switching layouts with Sistema: in layouts 2 and
 * 4 headers live in COMANDA_CAB, and in layouts 1 and 3 they live in TB_PVENDA_DAVPED. Each test
 * seeds rows through Cabecalho, CabecalhoTb and InsereItens, calls the production method, then
 * checks the stored state through Linhas. Judging by the expected strings, Linhas joins columns
 * with spaces and rows with "; " and prints null as "null". Saving needs a request id from
 * TravaComandaById(…, true), so each save test locks the tab first and passes that id as
 * IdRequisicao.
 */
using CoreApi.Connector;
using CoreApi.Models;
using Xunit;

namespace CoreApi.Tests;

/// <summary>The tab jobs of Comanda, ComandaItens, ComandaGrupo and ComandaFormaPagamento.</summary>
public class ComandaTests : BancoTeste
{
    /// <summary>
    /// Fixed clock for every seeded row; the helpers store only its date part, so the expected date
    /// columns show the day without a time.
    /// </summary>
    private static readonly DateTime Hoje = new(2026, 12, 14, 15, 30, 0);

    /// <summary>An open header of layout 2/4.</summary>
    private static void Cabecalho(int id, int numero, string? travada = null, string? chip = null, int? pai = null, string flagP = "N", string? fatAntec = null, decimal total = 0)
    {
        // VDD_CODIGO is fixed at 7 and DESCONTO at 0, and @p8 fills both SUBTOTAL and VALOR_TOTAL,
        // so a seeded total equals its subtotal. The travada argument lands in FLAG_USU, the
        // column the lock tests read back, and null means unlocked.
        Executa("INSERT INTO COMANDA_CAB (CMD_ID, NUMERO, DATA, VDD_CODIGO, FLAG_C, FLAG_P, FLAG_USU, NRO_CHIP, CMD_ID_REF, FAT_ANTEC, SUBTOTAL, DESCONTO, VALOR_TOTAL) VALUES (@p0, @p1, @p2, 7, 'N', @p3, @p4, @p5, @p6, @p7, @p8, 0, @p8)",
            id, numero, Hoje.Date, flagP, travada, chip, pai, fatAntec, total);
    }

    /// <summary>An open header of layout 1/3.</summary>
    private static void CabecalhoTb(int id, int numero, double total = 0, string flagP = "N", string? travada = null)
    {
        // PRE_DESCONTO is fixed at 1 and PRE_VLR_TOTAL is total minus 1, so total 25 stores a
        // total of 24 and the default total 0 stores -1, the figures the listing test expects. The
        // lock marker goes in PRE_MD5 and the type is always 'C'.
        Executa("INSERT INTO TB_PVENDA_DAVPED (PRE_ID, PRE_NR_DAV_PEDIDO, PRE_DATA_EMISSAO, PRE_TPO_DAV_PEDIDO, PRE_FLAG_C, PRE_FLAG_P, VEN_ID, PRE_MD5, PRE_SUB_TOTAL, PRE_DESCONTO, PRE_VLR_TOTAL) VALUES (@p0, @p1, @p2, 'C', 'N', @p3, 7, @p4, @p5, 1, @p6)",
            id, numero, Hoje.Date, flagP, travada, total, total - 1);
    }

    /// <summary>
    /// Product code is 100 plus the order and the total is valor, so Item(1, 3, 3.00f, "*") reads
    /// back as "1/3 103 3 *"; the remaining positional arguments are the same for every item.
    /// </summary>
    private static ComandaItens Item(int comanda, int ordem, float valor, string flagC = "N", int referencia = 0, string observacao = "", int grupo = 0, string flagI = "N") =>
        new(comanda, ordem, 100 + ordem, "Produto " + ordem, 2, valor / 2, 0, valor, flagC, observacao, flagI, referencia, "md5", 3, 7, "", "12:00", grupo);

    /// <summary>
    /// Writes items straight through InsereTodosItensComanda, outside GravaComanda and its request
    /// check, so tests can put items on any header.
    /// </summary>
    private static async Task InsereItens(params ComandaItens[] itens)
    {
        using var conn = new Conn();
        conn.fbConnection.Open();
        // The commit is explicit; disposing the transaction without it would roll the inserted
        // items back.
        using var ft = conn.fbConnection.BeginTransaction();
        await new ComandaItens().InsereTodosItensComanda(itens, ft);
        ft.Commit();
    }

    /// <summary>
    /// Formats items in the order given as "comanda/ordem product total flag ref reference 'note'",
    /// the shape every item assertion compares against.
    /// </summary>
    private static string Itens(IEnumerable<ComandaItens> itens) =>
        string.Join("; ", itens.Select(i => $"{i.IdComanda}/{i.Ordem} {i.CodigoProduto} {i.ValorTotal} {i.FlagC} ref {i.Produto_id_ref} '{i.Observacao}'"));

    [Fact]
    public async Task TravaComandaAbreNovaTravadaOuReescreveATrava()
    {
        // Layout 1: a new lock creates a TB_PVENDA_DAVPED row of type 'C' and stores the attendant
        // as USU plus a two-digit id, so attendant 7 becomes USU07.
        Sistema(1);
        var comanda = new Comanda { Numero = 12, Data = Hoje, IdAtendente = 7 };
        int id = await new Comanda().TravaComanda(comanda);
        Assert.Equal("12 2026-12-14 N N C 7 USU07 0", Linhas("SELECT PRE_NR_DAV_PEDIDO, PRE_DATA_EMISSAO, PRE_FLAG_C, PRE_FLAG_P, PRE_TPO_DAV_PEDIDO, VEN_ID, PRE_MD5, PRE_VLR_TOTAL FROM TB_PVENDA_DAVPED WHERE PRE_ID = @p0", id));
        // When an Id is given, TravaComanda rewrites the lock on that header and returns 1; an id
        // with no header returns 0.
        Assert.Equal(1, await new Comanda().TravaComanda(new Comanda { Id = id, IdAtendente = 123 }));
        Assert.Equal("USU123", Linhas("SELECT PRE_MD5 FROM TB_PVENDA_DAVPED WHERE PRE_ID = @p0", id));
        Assert.Equal(0, await new Comanda().TravaComanda(new Comanda { Id = id + 1, IdAtendente = 7 }));

        // Layout 2: the new header takes the id after the seeded 4, and the attendant goes into
        // both VDD_CODIGO and FLAG_USU.
        Sistema(2);
        Cabecalho(4, 1);
        Assert.Equal(5, await new Comanda().TravaComanda(comanda));
        Assert.Equal("12 2026-12-14 N N 7 7 0", Linhas("SELECT NUMERO, DATA, FLAG_C, FLAG_P, VDD_CODIGO, FLAG_USU, VALOR_TOTAL FROM COMANDA_CAB WHERE CMD_ID = 5"));
    }

    [Fact]
    public async Task TravaComandaPorIdPulaAsPagasERegistraARequisicao()
    {
        // Header 2 is paid (FLAG_P '*') and header 3 has FAT_ANTEC 'S', so TravaComandaById leaves
        // both unlocked.
        Sistema(2);
        Cabecalho(1, 10);
        Cabecalho(2, 11, flagP: "*");
        Cabecalho(3, 12, fatAntec: "S");
        // Passing true records a pending request (Executada 'N') and returns its id.
        long requisicao = await Comanda.TravaComandaById(1, "5", true);
        Assert.True(requisicao > 0);
        Assert.Equal("N", (await Requisicao(requisicao))!.Executada);
        // A skipped header returns 0 instead of a request id.
        Assert.Equal(0, await Comanda.TravaComandaById(2, "5", false));
        await Comanda.TravaComandaById(3, "5", false);
        Assert.Equal("5; null; null", Linhas("SELECT FLAG_USU FROM COMANDA_CAB ORDER BY CMD_ID"));

        // Layout 3 writes the lock as USU plus two digits into PRE_MD5 and also leaves the paid
        // header alone.
        Sistema(3);
        CabecalhoTb(1, 10);
        CabecalhoTb(2, 11, flagP: "*");
        await Comanda.TravaComandaById(1, "5", false);
        await Comanda.TravaComandaById(2, "5", false);
        Assert.Equal("USU05; null", Linhas("SELECT PRE_MD5 FROM TB_PVENDA_DAVPED ORDER BY PRE_ID"));
    }

    [Fact]
    public async Task DestravaComandaLimpaATravaERemoveARequisicaoPendente()
    {
        // Two requests are made for the same header: one stays pending and the other is consumed
        // by a save, so the unlock can be seen treating each case differently.
        Sistema(4);
        Cabecalho(1, 10, travada: "5");
        long pendente = await Comanda.TravaComandaById(1, "5", true);
        long executada = await Comanda.TravaComandaById(1, "5", true);
        Assert.True(await new Comanda().GravaComanda(new Comanda { Id = 1, IdRequisicao = executada }, new ComandaItens[0]));

        // Unlocking clears FLAG_USU and deletes a request that is still pending, but it keeps the
        // request GravaComanda already executed, with Executada 'S'.
        await new Comanda().DestravaComanda(1, pendente);
        await new Comanda().DestravaComanda(1, executada);
        Assert.Equal("null", Linhas("SELECT FLAG_USU FROM COMANDA_CAB"));
        Assert.Null(await Requisicao(pendente));
        Assert.Equal("S", (await Requisicao(executada))!.Executada);

        // Layout 1 clears PRE_MD5 to an empty string rather than null; request id 0 is passed when
        // no request exists.
        Sistema(1);
        CabecalhoTb(1, 10, travada: "USU05");
        await new Comanda().DestravaComanda(1, 0);
        Assert.Equal("", Linhas("SELECT PRE_MD5 FROM TB_PVENDA_DAVPED"));
    }

    [Fact]
    public async Task GravaComandaComItensNumaTransacao()
    {
        Sistema(4);
        Cabecalho(1, 10);
        long requisicao = await Comanda.TravaComandaById(1, "7", true);
        var comanda = new Comanda { Id = 1, Numero = 10, SubTotal = 99, IdRequisicao = requisicao };
        // The third item is flagged '*' and, in layout 4, is left out of the header totals: 10 +
        // 5.5 = 15.5 replaces the SubTotal of 99 passed in.
        var itens = new[] { Item(1, 1, 10.00f), Item(1, 2, 5.50f), Item(1, 3, 3.00f, "*") };

        Assert.True(await new Comanda().GravaComanda(comanda, itens));
        Assert.Equal("15.5 15.5", Linhas("SELECT SUBTOTAL, VALOR_TOTAL FROM COMANDA_CAB WHERE CMD_ID = 1"));
        Assert.Equal("1/1 101 10 N ref 0 ''; 1/2 102 5.5 N ref 0 ''; 1/3 103 3 * ref 0 ''", Itens(await new ComandaItens().CarregaItensComanda(1)));
        // A successful save marks its request executed with Retorno true.
        var salva = await Requisicao(requisicao);
        Assert.Equal(("S", true), (salva!.Executada, salva.Retorno));

        // Saving the same items again replaces them instead of appending, so the item count stays
        // at 3.
        Assert.True(await new Comanda().GravaComanda(comanda, itens));
        Assert.Equal("3", Linhas("SELECT COUNT(*) FROM COMANDA_ITENS"));
    }

    [Fact]
    public async Task GravaComandaSemRequisicaoOuComErroNaoGravaNada()
    {
        Sistema(4);
        Cabecalho(1, 10);
        var itens = new[] { Item(1, 1, 10.00f) };
        // An IdRequisicao with no stored request makes the save fail without writing anything and
        // without creating that request.
        Assert.False(await new Comanda().GravaComanda(new Comanda { Id = 1, IdRequisicao = 987654321 }, itens));
        Assert.Null(await Requisicao(987654321));

        long requisicao = await Comanda.TravaComandaById(1, "7", true);
        // Two items with the same order make the save fail: nothing is kept, yet the request is
        // marked executed with Retorno false.
        var repetidos = new[] { Item(1, 1, 10.00f), Item(1, 1, 4.00f) };
        Assert.False(await new Comanda().GravaComanda(new Comanda { Id = 1, IdRequisicao = requisicao }, repetidos));
        var salva = await Requisicao(requisicao);
        Assert.Equal(("S", false), (salva!.Executada, salva.Retorno));
        // An executed request cannot be reused, so even valid items are refused and the tab keeps
        // no items and a zero subtotal.
        Assert.False(await new Comanda().GravaComanda(new Comanda { Id = 1, IdRequisicao = requisicao }, itens));
        Assert.Equal("0 0", Linhas("SELECT (SELECT COUNT(*) FROM COMANDA_ITENS), SUBTOTAL FROM COMANDA_CAB"));
    }

    [Fact]
    public async Task GravaComandaNosOutrosLayoutsUsaOSubtotalDaComanda()
    {
        // In layout 2 the total comes from the given SubTotal (8), not the item sum (10), and
        // IdComandaPai is written to CMD_ID_REF.
        Sistema(2);
        Cabecalho(1, 10);
        Cabecalho(2, 11);
        long requisicao = await Comanda.TravaComandaById(2, "7", true);
        Assert.True(await new Comanda().GravaComanda(new Comanda { Id = 2, SubTotal = 8, IdComandaPai = 1, IdRequisicao = requisicao }, new[] { Item(2, 1, 10.00f) }));
        Assert.Equal("8 1", Linhas("SELECT VALOR_TOTAL, CMD_ID_REF FROM COMANDA_CAB WHERE CMD_ID = 2"));
        // Each save needs a fresh request; saving without IdComandaPai sets CMD_ID_REF back to
        // null.
        requisicao = await Comanda.TravaComandaById(2, "7", true);
        Assert.True(await new Comanda().GravaComanda(new Comanda { Id = 2, SubTotal = 8, IdRequisicao = requisicao }, new ComandaItens[0]));
        Assert.Equal("null", Linhas("SELECT CMD_ID_REF FROM COMANDA_CAB WHERE CMD_ID = 2"));

        // Layout 1 also takes SubTotal 12.5 for both subtotal and total and stores '*' items as
        // given.
        Sistema(1);
        CabecalhoTb(1, 10);
        requisicao = await Comanda.TravaComandaById(1, "7", true);
        Assert.True(await new Comanda().GravaComanda(new Comanda { Id = 1, SubTotal = 12.5f, IdRequisicao = requisicao }, new[] { Item(1, 1, 10.00f, "*"), Item(1, 2, 2.5f) }));
        Assert.Equal("12.5 12.5", Linhas("SELECT PRE_SUB_TOTAL, PRE_VLR_TOTAL FROM TB_PVENDA_DAVPED"));
        Assert.Equal("1/1 101 10 * ref 0 ''; 1/2 102 2.5 N ref 0 ''", Itens(await new ComandaItens().CarregaItensComanda(1)));
    }

    [Fact]
    public async Task InsereComandaOffLineUsaOProximoIdOuOIdDado()
    {
        // Without an Id the offline insert takes the id after the seeded 4; with Id 9 it uses that
        // id, and Travada is stored in FLAG_USU.
        Cabecalho(4, 1);
        var comanda = new Comanda { Numero = 20, Data = Hoje, IdAtendente = 7, SubTotal = 5, Total = 5, Cancelado = "N", Status = "N", Travada = "7" };
        await new Comanda().InsereComandaOffLine(comanda);
        comanda.Id = 9;
        await new Comanda().InsereComandaOffLine(comanda);
        Assert.Equal("4 1 null; 5 20 7; 9 20 7", Linhas("SELECT CMD_ID, NUMERO, FLAG_USU FROM COMANDA_CAB ORDER BY CMD_ID"));
    }

    [Fact]
    public async Task ExcluiComandaSoSemItens()
    {
        // Header 2 gets an item, so in each layout ExcluiComanda deletes only the empty header 1.
        Sistema(2);
        Cabecalho(1, 10);
        Cabecalho(2, 11);
        await InsereItens(Item(2, 1, 1));
        await new Comanda().ExcluiComanda(1);
        await new Comanda().ExcluiComanda(2);
        Assert.Equal("2", Linhas("SELECT CMD_ID FROM COMANDA_CAB"));

        Sistema(3);
        CabecalhoTb(1, 10);
        CabecalhoTb(2, 11);
        await InsereItens(Item(2, 1, 1));
        await new Comanda().ExcluiComanda(1);
        await new Comanda().ExcluiComanda(2);
        Assert.Equal("2", Linhas("SELECT PRE_ID FROM TB_PVENDA_DAVPED"));
    }

    [Fact]
    public async Task GravaDadosDeSmsENotaFiscal()
    {
        CabecalhoTb(1, 10);
        // The phone and document are stored only when their flags are true: passing false blanks
        // the phone, stores 'N' for sending and blanks the document even though one is given.
        await new Comanda().GravaSMSNFP(1, true, "11999990000", true, "12345678901");
        await new Comanda().GravaSMSEnviado(1, "S");
        Assert.Equal("11999990000 S 12345678901 S", Linhas("SELECT PRE_SMS_TELEFONE, PRE_SMS_ENVIA, PRE_CPF_CNPJ, PRE_SMS_ENVIADO FROM TB_PVENDA_DAVPED"));
        await new Comanda().GravaSMSNFP(1, false, "", false, "12345678901");
        Assert.Equal(" N ", Linhas("SELECT PRE_SMS_TELEFONE, PRE_SMS_ENVIA, PRE_CPF_CNPJ FROM TB_PVENDA_DAVPED"));
    }

    [Fact]
    public async Task PedidosDeImpressao()
    {
        // ExtratoComanda marks an open header IMPRESSO 'E', leaves a paid one null and does not
        // overwrite an existing 'I'.
        Sistema(2);
        Cabecalho(1, 10);
        Cabecalho(2, 11, flagP: "*");
        await new Comanda().ExtratoComanda(1);
        await new Comanda().ExtratoComanda(2);
        Assert.Equal("E; null", Linhas("SELECT IMPRESSO FROM COMANDA_CAB ORDER BY CMD_ID"));
        Executa("UPDATE COMANDA_CAB SET IMPRESSO = 'I'");
        await new Comanda().ExtratoComanda(1);
        Assert.Equal("I", Linhas("SELECT IMPRESSO FROM COMANDA_CAB WHERE CMD_ID = 1"));

        // Layout 1 sets PRE_IMPRESSO the same way.
        Sistema(1);
        CabecalhoTb(1, 10);
        await new Comanda().ExtratoComanda(1);
        Assert.Equal("E", Linhas("SELECT PRE_IMPRESSO FROM TB_PVENDA_DAVPED"));

        Sistema(2);
        // ImpressaoGrupoComanda(9) resets the group-9 item flagged 'G' to 'N'; the group-9 'S'
        // item and the group-8 'G' item keep their flags.
        await InsereItens(Item(1, 1, 1, grupo: 9, flagI: "G"), Item(1, 2, 1, grupo: 9, flagI: "S"), Item(1, 3, 1, grupo: 8, flagI: "G"));
        await new Comanda().ImpressaoGrupoComanda(9);
        Assert.Equal("N; S; G", Linhas("SELECT FLAG_I FROM COMANDA_ITENS ORDER BY MOVINCR"));
    }

    [Fact]
    public async Task TransferirComandaRenumeraOuJuntaNaOutra()
    {
        // With target 0 the tab is only renumbered, here from 10 to 30.
        Sistema(1);
        CabecalhoTb(1, 10, total: 25);
        Assert.True(await new Comanda().TransferirComanda(1, 0, 30));
        Assert.Equal("30", Linhas("SELECT PRE_NR_DAV_PEDIDO FROM TB_PVENDA_DAVPED"));

        CabecalhoTb(2, 11, total: 40);
        // Source tab 1 has three items, two of which reference order 1, and target tab 2 already
        // has four.
        await InsereItens(Item(2, 1, 1), Item(2, 2, 1), Item(2, 3, 1), Item(2, 4, 1),
            Item(1, 1, 10, referencia: 1, observacao: "sem gelo"), Item(1, 2, 5, referencia: 1), Item(1, 3, 10));
        // Merging appends the source items after the target's last order, as 5 to 7, and remaps
        // references to the new position: source order 1 became 5, so reference 1 becomes 5, and
        // the note travels with its item.
        Assert.True(await new Comanda().TransferirComanda(1, 2, 30));

        // Totals add up: subtotals 25 + 40 = 65, discounts 1 + 1 = 2, total 65 - 2 = 63. Only the
        // target header remains afterwards.
        Assert.Equal("65 2 63", Linhas("SELECT PRE_SUB_TOTAL, PRE_DESCONTO, PRE_VLR_TOTAL FROM TB_PVENDA_DAVPED"));
        Assert.Equal("2/1 101 1 N ref 0 ''; 2/2 102 1 N ref 0 ''; 2/3 103 1 N ref 0 ''; 2/4 104 1 N ref 0 ''; " +
                     "2/5 101 10 N ref 5 'sem gelo'; 2/6 102 5 N ref 5 ''; 2/7 103 10 N ref 0 ''", Itens(await new ComandaItens().CarregaItensComanda(2)));
        Assert.Equal("2", Linhas("SELECT PRE_ID FROM TB_PVENDA_DAVPED"));

        // Tab 3 starts at order 2; moved into an empty tab its items are renumbered from 1, so
        // reference 2 becomes 1.
        CabecalhoTb(3, 7, total: 20);
        await InsereItens(Item(3, 2, 10, referencia: 2, observacao: "sem gelo"), Item(3, 3, 5, referencia: 2), Item(3, 4, 5));
        // TravaComanda creates the empty target numbered 9, which ComandaIdPeloNumero must find
        // before the transfer.
        int vazia = await new Comanda().TravaComanda(new Comanda { Numero = 9, Data = Hoje, IdAtendente = 7 });
        Assert.Equal(vazia, (await new Comanda().ComandaIdPeloNumero(9)).id);
        Assert.True(await new Comanda().TransferirComanda(3, vazia, 9));
        Assert.Equal($"{vazia}/1 102 10 N ref 1 'sem gelo'; {vazia}/2 103 5 N ref 1 ''; {vazia}/3 104 5 N ref 0 ''", Itens(await new ComandaItens().CarregaItensComanda(vazia)));
        // The empty target takes the source totals unchanged: 20, 1 and 19.
        Assert.Equal("20 1 19", Linhas("SELECT PRE_SUB_TOTAL, PRE_DESCONTO, PRE_VLR_TOTAL FROM TB_PVENDA_DAVPED WHERE PRE_ID = @p0", vazia));
        Assert.Empty(Linhas("SELECT PRE_ID FROM TB_PVENDA_DAVPED WHERE PRE_ID = 3"));
    }

    [Fact]
    public async Task ListaComandasAbertasTravadasEFilhas()
    {
        // Header 4 is paid and header 5 has FAT_ANTEC 'S', so the listings leave both out; header
        // 3 is a child of 2 and has a chip.
        Sistema(2);
        Cabecalho(1, 30);
        Cabecalho(2, 20, travada: "7", total: 12.5m);
        Cabecalho(3, 10, pai: 2, chip: "A1");
        Cabecalho(4, 40, flagP: "*");
        Cabecalho(5, 50, fatAntec: "S");
        string Texto(IEnumerable<Comanda> lista) => string.Join("; ", lista.Select(c => $"{c.Id} n{c.Numero} {c.Total} '{c.Travada}' pai {c.IdComandaPai}/{c.NumeroComandaPai}"));

        // CarregaComandas orders by number and fills in the parent's id and number for child tabs;
        // 0/0 means no parent.
        Assert.Equal("3 n10 0 '' pai 2/20; 2 n20 12.5 '7' pai 0/0; 1 n30 0 '' pai 0/0", Texto(await new Comanda().CarregaComandas()));
        // Only the header with FLAG_USU set is listed as locked.
        Assert.Equal("2 n20 12.5 '7' pai 0/0", Texto(await new Comanda().CarregaComandasTravadas()));
        Assert.Equal("3 n10 0 '' pai 2/20", Texto(await new Comanda().CarregaComanda(3)));
        // A paid header loads as an empty list.
        Assert.Empty(await new Comanda().CarregaComanda(4));
        Assert.Equal("3 n10 0 '' pai 2/20", Texto(await new Comanda().CarregaComandaPeloGrupo(2)));

        // ComandasAbertas also returns the number-60 tab just created, with the chip as its tag;
        // the test sorts the result before comparing.
        await new Comanda().TravaComanda(new Comanda { Numero = 60, Data = Hoje, IdAtendente = 7 });
        var abertas = await new Comanda().ComandasAbertas();
        Assert.Equal("30 ''; 20 ''; 10 'A1'; 60 ''", string.Join("; ", abertas.OrderBy(a => a.numero == 60).ThenByDescending(a => a.numero).Select(a => $"{a.numero} '{a.tag}'")));

        // In layout 3 only the locked tab 1 is listed, not tab 2 (unlocked, with a payment row) or
        // paid tab 3. Tab 2 still loads by id, showing the -1 total that CabecalhoTb stores for
        // total 0.
        Sistema(3);
        CabecalhoTb(1, 10, total: 25, travada: "USU07");
        CabecalhoTb(2, 11);
        CabecalhoTb(3, 12, flagP: "*");
        Executa("INSERT INTO TB_PVENDA_DAVPED_FIN (PRE_ID, NR_SEQ_ITEM, FIN_ID, FIN_VALOR, ITF_ID) VALUES (2, 1, 1, 5, 1)");
        Assert.Equal("1 n10 24 'USU07' pai 0/0", Texto(await new Comanda().CarregaComandas()));
        Assert.Equal("2 n11 -1 '' pai 0/0", Texto(await new Comanda().CarregaComanda(2)));
    }

    [Fact]
    public async Task EncontraComandaPeloNumeroOuPelaPulseira()
    {
        // Lookup by number returns the id and the lock; a paid tab gives (0, "").
        Sistema(2);
        Cabecalho(1, 42, travada: "7", chip: "CHIP9");
        Cabecalho(2, 43, chip: "CHIP8", flagP: "*");
        var peloNumero = await new Comanda().ComandaIdPeloNumero(42);
        Assert.Equal((1, "7"), (peloNumero.id, peloNumero.travada));
        var ausente = await new Comanda().ComandaIdPeloNumero(43);
        Assert.Equal((0, ""), (ausente.id, ausente.travada));

        // With layout 1 active, number 42 resolves to TB_PVENDA_DAVPED header 3.
        Sistema(1);
        CabecalhoTb(3, 42);
        Assert.Equal(3, (await new Comanda().ComandaIdPeloNumero(42)).id);

        // HabilitaQrCode is static configuration shared by the whole program. With 'S', the tag
        // "0042" resolves to COMANDA_CAB header 1 (number 42, lock "7"), as does its chip; the
        // test sets it back to 'N' afterwards.
        Program.AppConfiguration.HabilitaQrCode = "S";
        var pelaTag = await new Comanda().ComandaIdByTag("0042");
        Assert.Equal((1, 42, "7"), (pelaTag.id, pelaTag.numero, pelaTag.travada));
        Assert.Equal(1, (await new Comanda().ComandaIdByTag("CHIP9")).id);
        Program.AppConfiguration.HabilitaQrCode = "N";
        // With 'N' the number form no longer resolves; CHIP8 belongs to a paid header.
        Assert.Equal(0, (await new Comanda().ComandaIdByTag("0042")).id);
        Assert.Equal(0, (await new Comanda().ComandaIdByTag("CHIP8")).id);

        // ComandaPelaTAG returns the RES_PULSEIRAS id whose chip matches the number, here 5 for
        // 77, and 0 for an unknown chip.
        Executa("INSERT INTO RES_PULSEIRAS (ID, NRO_CHIP) VALUES (5, '77')");
        Assert.Equal(5, await new Comanda().ComandaPelaTAG(77));
        Assert.Equal(0, await new Comanda().ComandaPelaTAG(78));
    }

    [Fact]
    public async Task ComandaGrupoTrazAsOutrasComandasComSeusItens()
    {
        Sistema(2);
        // The seller and product rows let the group load fill in the seller name and description
        // of each item.
        Executa("INSERT INTO VENDEDORES (VDD_CODIGO, VDD_NOME) VALUES (7, 'Ana')");
        foreach (var produto in new[] { 101, 102 })
            Executa("INSERT INTO PRODUTOS (CODIPRO, DESCRICAO) VALUES (@p0, @p1)", produto, "Prato " + produto);
        Cabecalho(1, 10);
        Cabecalho(2, 11, pai: 1);
        Cabecalho(3, 12, pai: 1);
        Cabecalho(4, 13, pai: 1);
        // The items of tab 2 are inserted out of order, order 2 before order 1.
        await InsereItens(Item(2, 2, 4, grupo: 5, referencia: 1), Item(2, 1, 6), Item(3, 1, 1), Item(4, 1, 3));

        // CarregaComandaGrupo(1, 3) returns the other children of parent 1, leaving out tab 3,
        // each with its items sorted by order.
        var grupo = (await new ComandaGrupo().CarregaComandaGrupo(1, 3)).ToList();
        Assert.Equal(new[] { 2, 4 }, grupo.Select(g => g.Comanda.Id));
        Assert.Equal(1, grupo[0].Comanda.IdComandaPai);
        Assert.Equal("2/1 Prato 101 6 Ana 3 12:00 0 ref 0; 2/2 Prato 102 4 Ana 3 12:00 5 ref 1",
            string.Join("; ", grupo[0].ComandaItens.Select(i => $"{i.IdComanda}/{i.Ordem} {i.Descricao} {i.ValorTotal} {i.NomeVendedor} {i.LocalEstoque} {i.Hora} {i.ImpGrupo} ref {i.Produto_id_ref}")));
        Assert.Equal(new[] { 1 }, grupo[1].ComandaItens.Select(i => i.Ordem));

        // Layout 1 has no parent link: (1, 2) returns only tab 1 with its items, and (1, 1)
        // returns nothing.
        Sistema(1);
        CabecalhoTb(1, 10);
        CabecalhoTb(2, 11);
        await InsereItens(Item(1, 1, 6), Item(1, 2, 4, referencia: 1), Item(2, 1, 3));
        grupo = (await new ComandaGrupo().CarregaComandaGrupo(1, 2)).ToList();
        Assert.Equal("1: 1/1 101 6 N ref 0 ''; 1/2 102 4 N ref 1 ''", string.Join(" | ", grupo.Select(g => g.Comanda.Id + ": " + Itens(g.ComandaItens))));
        Assert.Empty(await new ComandaGrupo().CarregaComandaGrupo(1, 1));
    }

    [Fact]
    public async Task FormasDePagamentoDaComanda()
    {
        Sistema(2);
        var pagamentos = new ComandaFormaPagamento();
        // MOVINCR is assigned in sequence across both insert methods, 1 to 3, ignoring the 0
        // passed.
        await pagamentos.InsereFormasPagamentoComanda(new ComandaFormaPagamento(1, 0, 4, 2, 10.50m, "NSU1"));
        await pagamentos.InsereTodasFormasPagamentoComanda(new[] { new ComandaFormaPagamento(1, 0, 1, 0, 5m, ""), new ComandaFormaPagamento(2, 0, 1, 0, 7m, "") });
        Assert.Equal("1 1 4 2 10.5 NSU1; 1 2 1 0 5 ; 2 3 1 0 7 ", Linhas("SELECT CMD_ID, MOVINCR, FINCODIG, FIIITEM, FIN_VALOR, FIN_DOCUMENTO FROM COMANDA_FIN ORDER BY MOVINCR"));
        // Deletion removes only the rows of tab 1.
        await pagamentos.ExcluiTodasFormasPagamentoComanda(1);
        Assert.Equal("2", Linhas("SELECT CMD_ID FROM COMANDA_FIN"));

        // Layout 1 writes TB_PVENDA_DAVPED_FIN with NR_SEQ_ITEM counting from 1; the fourth
        // argument and the document are not stored, and ITF_ID reads 1 on both rows.
        Sistema(1);
        await pagamentos.InsereFormasPagamentoComanda(new ComandaFormaPagamento(1, 0, 4, 2, 10.50m, "NSU1"));
        await pagamentos.InsereTodasFormasPagamentoComanda(new[] { new ComandaFormaPagamento(1, 0, 1, 3, 5m, "NSU2") });
        Assert.Equal("1 1 4 10.5 1; 1 2 1 5 1", Linhas("SELECT PRE_ID, NR_SEQ_ITEM, FIN_ID, FIN_VALOR, ITF_ID FROM TB_PVENDA_DAVPED_FIN ORDER BY NR_SEQ_ITEM"));
        await pagamentos.ExcluiTodasFormasPagamentoComanda(1);
        Assert.Equal("", Linhas("SELECT PRE_ID FROM TB_PVENDA_DAVPED_FIN"));
    }
}
