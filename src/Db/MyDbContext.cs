/*
 * The add-in's database: wall, ceiling, floor and drafting-view catalogues and the material
 * quantities that ConsumptionService writes into walls. The connection string is read from the
 * LANNEVEL_DB environment variable; by default it points at PostgreSQL on this machine.
 */
using System;
using Db.Entity;
using Microsoft.EntityFrameworkCore;

namespace Db
{
    public class MyDbContext : DbContext
    {
        public const string DefaultConnection =
            "Host=localhost;Port=5432;Database=lannevel;Username=lannevel;Password=lannevel";

        public DbSet<WallParameter> Parameters { get; set; }
        public DbSet<UnitType> UnitTypes { get; set; }
        public DbSet<LightWallInfo> LightWallInfos { get; set; }
        public DbSet<WallInfo> WallInfos { get; set; }
        public DbSet<CellingInfo> CellingInfos { get; set; }
        public DbSet<FloorInfo> FloorInfos { get; set; }
        public DbSet<DraftingViewInfo> DraftingViewInfos { get; set; }
        public DbSet<Consumption> Consumptions { get; set; }
        public DbSet<HeightToStep> HeightToStep { get; set; }

        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            optionsBuilder.UseNpgsql(Environment.GetEnvironmentVariable("LANNEVEL_DB") ?? DefaultConnection);
        }
    }
}
