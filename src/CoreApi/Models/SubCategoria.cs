/*
 * Loads product subgroups from the Firebird produtos schema and maps each row to a SubCategoria.
 * Both loaders open their own Conn, run a grouped select and pass the reader to ReadAllAsync,
 * which reads the columns by position. A subgroup is listed only if its group has cmd_app 'S' and
 * at least one of its products has atides 'A' or null and cmd_app 'S' or null. GROUP BY 1,2,3
 * collapses those product rows to one row per subgroup, ordered by group and then by name.
 */
namespace CoreApi.Models;

using CoreApi.Connector;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

    public class SubCategoria
    {
        public int IdCategoria { get; set; }
        public int Id { get; set; }
        public string Nome { get; set; }
        public SubCategoria()
        { }
        public SubCategoria(int idCategoria,int id, string nome)
        {
            IdCategoria = idCategoria;
            Id = id;
            Nome = nome;
        }
        /// <summary>
        /// Returns every listed subgroup across all groups; no parameters are bound.
        /// </summary>
        public async Task<IEnumerable<SubCategoria>> CarregaSubCategorias()
        {
        Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +" [CarregaSubCategorias] Carregando subcategorias geral");            
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText =
                        "SELECT s.codigru,s.codisgr,s.nomesgr FROM subgrupo s " +
                        "inner join grupos g on (g.codigru = s.codigru and g.cmd_app='S') " +
                        "inner join produtos p on (p.codigru = s.codigru and p.codisgr = s.codisgr and coalesce(p.atides,'A') = 'A' and coalesce(p.cmd_app,'S')='S') "+
                        "GROUP by 1,2,3 ORDER BY s.codigru,s.nomesgr ";
                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    conn.fbConnection.Open();
                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        return await ReadAllAsync(reader);
                    }
                }
            }
        }
        public async Task<IEnumerable<SubCategoria>> CarregaSubCategoriasByLocalEStoque(int id)
        {
        Console.WriteLine(DateTime.Now.ToString("dd/MM/yyyy HH:mm:ss.fff") +" [CarregaSubCategoriasByLocalEStoque] Carregando subcategorias por Local Estoque IDLOCAL=" + id.ToString() );            
            using (Conn conn = new Conn())
            {
                using (FbCommand cmdFb = conn.fbConnection.CreateCommand())
                {
                    cmdFb.CommandText =
                        "SELECT s.codigru,s.codisgr,s.nomesgr FROM subgrupo s " +
                        "inner join grupos g on (g.codigru = s.codigru and g.cmd_app='S') " +
                        "inner join produtos p on (p.codigru = s.codigru and p.codisgr = s.codisgr and coalesce(p.atides,'A') = 'A' and coalesce(p.cmd_app,'S')='S') "+                        
                        "INNER JOIN EMPRESAS_LOC_EST_GRU leg ON leg.emp_codigo = @empresa AND leg.codile = @id AND leg.codigru = s.codigru " +
                        "GROUP by 1,2,3 ORDER BY s.codigru,s.nomesgr ";
                    cmdFb.CommandType = System.Data.CommandType.Text;
                    cmdFb.Connection = conn.fbConnection;
                    cmdFb.Parameters.AddWithValue("@id", id);
                    cmdFb.Parameters.AddWithValue("@empresa", Program.AppConfiguration.Empresa);
                    conn.fbConnection.Open();
                    using (var reader = await cmdFb.ExecuteReaderAsync())
                    {
                        return await ReadAllAsync(reader);
                    }
                }
            }
        }

        /// <summary>
        /// Reads group code, subgroup code and name from positions 0, 1 and 2, so both selects must
        /// keep codigru, codisgr and nomesgr in that order. The reader is disposed here, and an
        /// empty result gives an empty list.
        /// </summary>
        private async Task<List<SubCategoria>> ReadAllAsync(System.Data.Common.DbDataReader reader)
        {
            var subCategorias = new List<SubCategoria>();
            using (reader)
            {
                while (await reader.ReadAsync())
                {
                    var idCategoria = await reader.GetFieldValueAsync<int>(0);
                    var id = await reader.GetFieldValueAsync<int>(1);
                    var nome = await reader.GetFieldValueAsync<string>(2);
                    subCategorias.Add(new SubCategoria(idCategoria, id, nome));
                }
            }
            return subCategorias;
        }


    }
