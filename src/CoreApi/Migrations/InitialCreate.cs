/*
 * Creates and drops the Requisicoes table in SQLite through Entity Framework Core. Up adds the
 * table with an autoincrementing key, and Down removes it so the migration can be reverted.
 * BuildTargetModel records the model shape that EF compares against when it generates the next
 * migration. The attributes bind the migration to SQLiteDbContext and give the identifier under
 * which EF records it as applied.
 */
#nullable disable

namespace CoreApi.Migrations
{
    using CoreApi.Data;
    using Microsoft.EntityFrameworkCore;
    using Microsoft.EntityFrameworkCore.Infrastructure;
    using Microsoft.EntityFrameworkCore.Migrations;

    [DbContext(typeof(SQLiteDbContext))]
    [Migration("20220627182131_InitialCreate")]
    public class InitialCreate : Migration
    {
        protected override void Up(MigrationBuilder migrationBuilder)
        {
            // SQLite has no boolean type, so Retorno is stored as INTEGER (0 or 1); Executada is
            // the only nullable column.
            migrationBuilder.CreateTable(
                name: "Requisicoes",
                columns: table => new
                {
                    Id = table.Column<long>(type: "INTEGER", nullable: false)
                        .Annotation("Sqlite:Autoincrement", true),
                    Executada = table.Column<string>(type: "TEXT", nullable: true),
                    Retorno = table.Column<bool>(type: "INTEGER", nullable: false)
                },
                constraints: table =>
                {
                    table.PrimaryKey("PK_Requisicoes", x => x.Id);
                });
        }

        protected override void Down(MigrationBuilder migrationBuilder)
        {
            migrationBuilder.DropTable(
                name: "Requisicoes");
        }

        protected override void BuildTargetModel(ModelBuilder modelBuilder)
        {
            modelBuilder.HasAnnotation("ProductVersion", "6.0.6");

            modelBuilder.Entity("CoreApi.Models.Requisicoes", b =>
                {
                    b.Property<long>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("Executada")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Retorno")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    b.ToTable("Requisicoes");
                });
        }
    }
}
