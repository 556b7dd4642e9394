/*
 * Holds one lookup result for an item: its code, description, price and stock, each exposed as a
 * read-write property over a private field. The constructor sets all four values and does not
 * check them.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json;

namespace CoreApi.Models
{
    public class Consulta
    {
        public Consulta(string codigo, string descricao, decimal preco, decimal estoque)
        {
            Codigo = codigo;
            Descricao = descricao;
            Preco = preco;
            Estoque = estoque;
        }
        private string codigo;
        private string descricao;
        private decimal preco;
        private decimal estoque;

        public string Codigo { get => codigo; set => codigo = value; }
        public string Descricao { get => descricao; set => descricao = value; }
        public decimal Preco { get => preco; set => preco = value; }
        public decimal Estoque { get => estoque; set => estoque = value; }
    }
}
