/*
 * Checks the resource model of the wing core library with xUnit: attribute and behavior storage on
 * ResourceImpl, equality by ID, the shield that copies on first write, Query filtering through
 * QueryRule, and rule equality, text and superset checks. It also covers QueryResult and
 * QueryStatus precedence and CacheType lookup. Recurso builds resources holding only the
 * attributes given, and Regra builds display-name rules, so most cases read as lists of values.
 * Failures in the library surface as java.lang exceptions, which the tests assert on directly.
 */
using com.obrotro.wing.core;
using Xunit;

namespace Wing.Tests;

public class WingTests
{
    /// <summary>
    /// An empty Behavior subclass, used only as an object whose identity the behavior assertions
    /// compare.
    /// </summary>
    private sealed class Abrir : Behavior { }

    /// <summary>
    /// A null argument leaves that attribute unset, so Recurso(null) has no ID at all.
    /// </summary>
    private static ResourceImpl Recurso(string? id, string? nome = null, string? caminho = null)
    {
        var r = new ResourceImpl();
        if (id != null) r.setAttribute(AttributeName.ID, id);
        if (nome != null) r.setAttribute(AttributeName.DISPLAY_NAME, nome);
        if (caminho != null) r.setAttribute(AttributeName.DISPLAY_PATH, caminho);
        return r;
    }

    /// <summary>
    /// Builds a rule on DISPLAY_NAME. Passing null as the only argument makes valores itself null
    /// rather than an array holding null, which is why the null-value tests behave differently.
    /// </summary>
    private static QueryRule Regra(QueryOperator op, params string[]? valores) => new(AttributeName.DISPLAY_NAME, op, valores);

    [Fact]
    public void RecursoGuardaAtributosEComportamentos()
    {
        var r = Recurso("1", "Mail");
        // A null value is kept as a value, 42 appears as "42" in the string view, and getAttribute
        // still returns the first value.
        r.appendAttributeValue(AttributeName.DISPLAY_NAME, null);
        r.appendAttributeValue(AttributeName.DISPLAY_NAME, 42);
        r.appendAttributeValue(AttributeName.DESCRIPTION, "new");
        Assert.Equal("Mail", r.getAttribute(AttributeName.DISPLAY_NAME));
        Assert.Equal(new[] { "Mail", null, "42" }, r.getAttributeStringValues(AttributeName.DISPLAY_NAME));
        Assert.Equal("new", r.getAttributeString(AttributeName.DESCRIPTION));

        // getBooleanAttribute reads only the first value and compares it with true ignoring case:
        // "TRUE" gives true despite the "false" after it, "yes" gives false, and a missing
        // attribute gives the default.
        r.setAttributeValues(AttributeName.ENABLED, new object[] { "TRUE", "false" });
        Assert.True(r.getBooleanAttribute(AttributeName.ENABLED, false));
        r.setAttribute(AttributeName.ENABLED, "yes");
        Assert.False(r.getBooleanAttribute(AttributeName.ENABLED, true));
        r.removeAttribute(AttributeName.ENABLED);
        Assert.False(r.hasAttribute(AttributeName.ENABLED));
        Assert.True(r.getBooleanAttribute(AttributeName.ENABLED, true));
        // A removed attribute yields null string values, not an empty array; a null value list is
        // rejected.
        Assert.Null(r.getAttributeStringValues(AttributeName.ENABLED));
        Assert.Throws<java.lang.IllegalArgumentException>(() => r.setAttributeValues(AttributeName.ENABLED, null));

        var abrir = new Abrir();
        r.setBehavior("open", abrir);
        Assert.Same(abrir, r.getBehavior("open"));
        // getBehaviorNames returns an iterator, checked here only for having a next element.
        Assert.True(r.getBehaviorNames().hasNext());
        r.removeBehavior("open");
        Assert.False(r.hasBehavior("open"));
        Assert.Null(r.getBehavior("open"));
        Assert.Throws<java.lang.IllegalArgumentException>(() => r.setBehavior("open", null));
    }

    [Fact]
    public void RecursosSaoIguaisPeloId()
    {
        // Equality and hash code use only the ID, so different names do not matter; comparing with
        // a non-resource gives false, and a missing ID throws from either Equals or GetHashCode.
        Assert.Equal(Recurso("7", "Mail"), Recurso("7", "Notes"));
        Assert.Equal(Recurso("7").GetHashCode(), Recurso("7", "Notes").GetHashCode());
        Assert.NotEqual(Recurso("7"), Recurso("8"));
        Assert.False(Recurso("7").Equals("7"));
        Assert.Throws<java.lang.RuntimeException>(() => Recurso("7").Equals(Recurso(null, "Mail")));
        Assert.Throws<java.lang.RuntimeException>(() => Recurso(null).GetHashCode());
    }

    [Fact]
    public void EscudoCopiaNaPrimeiraEscritaEPreservaOOriginal()
    {
        var original = Recurso("1", "Mail", "Office");
        var abrir = new Abrir();
        original.setBehavior("open", abrir);
        // DESCRIPTION is put with a null value, so the key exists without a value, a case the
        // shield must preserve.
        original.getAttributesForWrite().put(AttributeName.DESCRIPTION, null);
        var escudo = new ResourceShield(original);
        // Before any write the shield hands out the original's own attribute map.
        Assert.Same(original.getAttributesForRead(), escudo.getAttributesForRead());

        // After the first write through the shield, changes on either side no longer reach the
        // other: the original's later ENABLED stays hidden from the shield, and the behavior
        // removed through the shield stays on the original.
        escudo.appendAttributeValue(AttributeName.DISPLAY_PATH, "Desktop");
        escudo.setAttribute(AttributeName.DISPLAY_NAME, "Renamed");
        escudo.removeBehavior("open");
        original.setAttribute(AttributeName.ENABLED, "later");

        Assert.Equal(new[] { "Office", "Desktop" }, escudo.getAttributeStringValues(AttributeName.DISPLAY_PATH));
        Assert.Equal("Renamed", escudo.getAttributeString(AttributeName.DISPLAY_NAME));
        Assert.False(escudo.hasAttribute(AttributeName.ENABLED));
        Assert.True(escudo.hasAttribute(AttributeName.DESCRIPTION));
        Assert.Null(escudo.getAttribute(AttributeName.DESCRIPTION));
        Assert.False(escudo.hasBehavior("open"));
        Assert.Equal(new[] { "Office" }, original.getAttributeStringValues(AttributeName.DISPLAY_PATH));
        Assert.Equal("Mail", original.getAttributeString(AttributeName.DISPLAY_NAME));
        Assert.Same(abrir, original.getBehavior("open"));
    }

    [Fact]
    public void ConsultaMantemOsRecursosQuePassamEmTodasAsRegras()
    {
        var recursos = new Resource[] { Recurso("1", "Mail", "Office/Mail"), Recurso("2", "Notes", "Office/Tools"), Recurso("3", "Mahjong", "Games"), Recurso("4", "Mars") };
        // With no rules, filter returns every resource; rules combine with AND, while the values
        // inside one rule are alternatives.
        var consulta = new Query();
        Assert.Equal(recursos, consulta.filter(recursos));

        // Names starting with Ma or No keep all four; the path rule then drops resource 4, which
        // has no path.
        consulta.addRule(Regra(QueryOperator.HAS_VALUE_STARTING, "Ma", "No"));
        consulta.addRule(new QueryRule(AttributeName.DISPLAY_PATH, QueryOperator.HAS_VALUE_STARTING, new[] { "Office", "Games" }));
        Assert.Equal(new[] { "1", "2", "3" }, consulta.filter(recursos).Select(r => r.getAttributeString(AttributeName.ID)));
        // Exact values Mail or Notes then drop Mahjong, leaving 1 and 2.
        consulta.addRule(Regra(QueryOperator.HAS_VALUE, "Mail", "Notes"));
        Assert.Equal(new[] { "1", "2" }, consulta.filter(recursos).Select(r => r.getAttributeString(AttributeName.ID)));

        var nomes = new Query();
        // An empty prefix matches every name.
        nomes.addRule(Regra(QueryOperator.HAS_VALUE_STARTING, ""));
        Assert.Equal(recursos, nomes.filter(recursos));
    }

    [Fact]
    public void RegraComValoresNulosOuAtributoAusenteNuncaCasa()
    {
        var comNulo = new ResourceImpl();
        // A null among an attribute's values is skipped rather than spoiling the match on "Mail".
        comNulo.setAttributeValues(AttributeName.DISPLAY_NAME, new object?[] { null, "Mail" });
        // A null value list, a list holding only null, a missing attribute, a case difference and
        // a rule without an attribute name all fail; a null operator is rejected when the rule is
        // built.
        Assert.False(Regra(QueryOperator.HAS_VALUE, null).test(Recurso("1", "Mail")));
        Assert.False(Regra(QueryOperator.HAS_VALUE, new string?[] { null }!).test(Recurso("1", "Mail")));
        Assert.True(Regra(QueryOperator.HAS_VALUE, "Mail").test(comNulo));
        Assert.False(Regra(QueryOperator.HAS_VALUE, "Mail").test(Recurso("1")));
        Assert.False(Regra(QueryOperator.HAS_VALUE, "mail").test(Recurso("1", "Mail")));
        Assert.False(new QueryRule(null, QueryOperator.HAS_VALUE, new[] { "Mail" }).test(Recurso("1", "Mail")));
        Assert.Throws<java.lang.IllegalArgumentException>(() => new QueryRule(AttributeName.ID, null, new[] { "1" }));
    }

    [Fact]
    public void ConsultasERegrasCopiamComparamETextualizam()
    {
        var consulta = new Query();
        consulta.addRule(Regra(QueryOperator.HAS_VALUE, "a", "b"));
        // This rule has the same values in another order and with a repeat, and the query keeps
        // only one rule.
        consulta.addRule(Regra(QueryOperator.HAS_VALUE, "b", "a", "a"));
        Assert.Single(consulta.getRules().ToEnumerable());

        // The copy is equal but has its own rules, so adding to the copy leaves the original with
        // one.
        var copia = new Query(consulta);
        Assert.Equal(consulta, copia);
        Assert.Equal(consulta.GetHashCode(), copia.GetHashCode());
        copia.addRule(Regra(QueryOperator.HAS_VALUE_STARTING, "a", "b"));
        Assert.NotEqual(consulta, copia);
        Assert.Single(consulta.getRules().ToEnumerable());

        // A query wraps each rule in parentheses, values are quoted and joined by OR, a null list
        // or null value prints as "<NULL>", and an empty query prints nothing.
        Assert.Equal("(Obrotro.DisplayName has value \"a\" OR \"b\")", consulta.ToString());
        Assert.Equal("", new Query().ToString());
        Assert.Equal("Obrotro.DisplayName has value \"<NULL>\"", Regra(QueryOperator.HAS_VALUE, null).ToString());
        Assert.Equal("Obrotro.DisplayName has value \"x\" OR \"<NULL>\"", Regra(QueryOperator.HAS_VALUE, "x", null!).ToString());
        // Two null lists are equal, but a null list differs from an empty one; rules also differ
        // by attribute name, including a null name.
        Assert.Equal(Regra(QueryOperator.HAS_VALUE, null), Regra(QueryOperator.HAS_VALUE, null));
        Assert.NotEqual(Regra(QueryOperator.HAS_VALUE, null), Regra(QueryOperator.HAS_VALUE));
        Assert.NotEqual(Regra(QueryOperator.HAS_VALUE, "a"), new QueryRule(AttributeName.ID, QueryOperator.HAS_VALUE, new[] { "a" }));
        var semNome = new QueryRule(null, QueryOperator.HAS_VALUE, new[] { "a" });
        Assert.Equal(semNome, new QueryRule(null, QueryOperator.HAS_VALUE, new[] { "a" }));
        Assert.Equal(semNome.GetHashCode(), new QueryRule(null, QueryOperator.HAS_VALUE, new[] { "a" }).GetHashCode());
        Assert.NotEqual(semNome, Regra(QueryOperator.HAS_VALUE, "a"));
    }

    [Fact]
    public void RegraSuperconjuntoNosCasosDoComentario()
    {
        var hv = QueryOperator.HAS_VALUE;
        var hvs = QueryOperator.HAS_VALUE_STARTING;
        // An exact rule contains an exact rule with a subset of its values; a prefix rule contains
        // any rule whose values each start with one of its prefixes; an exact rule never contains
        // a prefix rule.
        Assert.True(Regra(hv, "a", "b", "c").isSuperSet(Regra(hv, "a", "b")));
        Assert.True(Regra(hvs, "a", "b", "c").isSuperSet(Regra(hv, "a", "a1", "a2")));
        Assert.True(Regra(hvs, "a", "b", "c").isSuperSet(Regra(hvs, "a", "a1", "a2")));
        Assert.True(Regra(hvs, "a", "b", "c").isSuperSet(Regra(hvs, "a1", "a2")));
        Assert.False(Regra(hv, "a", "b", "c").isSuperSet(Regra(hvs, "a1", "a2")));
        Assert.False(Regra(hv, "a", "b", "c").isSuperSet(Regra(hv, "d")));
        Assert.False(Regra(hv, "a").isSuperSet(Regra(hv, "a", "b")));

        // Null, another attribute, a missing name or null values give false, while an empty value
        // list is contained by the rule on "a".
        Assert.False(Regra(hv, "a").isSuperSet(null));
        Assert.False(Regra(hv, "a").isSuperSet(new QueryRule(AttributeName.ID, hv, new[] { "a" })));
        Assert.False(new QueryRule(null, hv, new[] { "a" }).isSuperSet(Regra(hv, "a")));
        Assert.False(Regra(hv, null).isSuperSet(Regra(hv, null)));
        Assert.True(Regra(hv, "a").isSuperSet(Regra(hv)));
    }

    [Fact]
    public void ResultadosEStatus()
    {
        // Resources and status are both required; the one-argument form means FULL, and empty and
        // notApplicable carry no resources.
        Assert.Throws<java.lang.IllegalArgumentException>(() => new QueryResult(null));
        Assert.Throws<java.lang.IllegalArgumentException>(() => new QueryResult(new Resource[0], null));
        var recursos = new Resource[] { Recurso("1") };
        Assert.Same(recursos, new QueryResult(recursos).getResources());
        Assert.Same(QueryStatus.FULL, new QueryResult(recursos).getStatus());
        Assert.Same(QueryStatus.PARTIAL_TEMPORARY, new QueryResult(recursos, QueryStatus.PARTIAL_TEMPORARY).getStatus());
        Assert.Empty(QueryResult.empty().getResources());
        Assert.Same(QueryStatus.FULL, QueryResult.empty().getStatus());
        Assert.Empty(QueryResult.notApplicable().getResources());
        Assert.Same(QueryStatus.NOT_APPLICABLE, QueryResult.notApplicable().getStatus());

        // Precedence rises strictly along this order, so no status outranks itself, and null is
        // rejected.
        var ordem = new[] { QueryStatus.NOT_APPLICABLE, QueryStatus.FULL, QueryStatus.PARTIAL_PERSISTENT, QueryStatus.PARTIAL_TEMPORARY };
        for (int i = 1; i < ordem.Length; i++)
        {
            Assert.True(ordem[i].isHigherPrecedenceThan(ordem[i - 1]));
            Assert.False(ordem[i - 1].isHigherPrecedenceThan(ordem[i]));
        }
        Assert.False(QueryStatus.FULL.isHigherPrecedenceThan(QueryStatus.FULL));
        Assert.Throws<java.lang.IllegalArgumentException>(() => QueryStatus.FULL.isHigherPrecedenceThan(null));
    }

    [Fact]
    public void TipoDeCachePeloNome()
    {
        // fromString matches only the exact upper-case name; another case or null gives null.
        Assert.Same(CacheType.OPERATION, CacheType.fromString("OPERATION"));
        Assert.Same(CacheType.SCREEN, CacheType.fromString("SCREEN"));
        Assert.Same(CacheType.SESSION, CacheType.fromString("SESSION"));
        Assert.Null(CacheType.fromString("session"));
        Assert.Null(CacheType.fromString(null));
    }
}

internal static class SetExtensions
{
    /// <summary>
    /// Adapts a java.util.Set to a lazy C# sequence so xUnit's Single can count it; the set is read
    /// only when enumerated.
    /// </summary>
    public static IEnumerable<object> ToEnumerable(this java.util.Set set)
    {
        var iter = set.iterator();
        while (iter.hasNext())
            yield return iter.next();
    }
}
