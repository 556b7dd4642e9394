/*
 * Entity for the Requisicoes table: generated key, optional Executada text and Retorno flag.
 */
using FirebirdSql.Data.FirebirdClient;
using System.ComponentModel.DataAnnotations;

namespace CoreApi.Models;

public class Requisicoes
    {
        [Key]
        public long Id { get; set; }
        public string? Executada { get; set; }

        public bool Retorno { get; set; }
    }
