/*
 * Entity Framework Core context over the SQLite file elbemex.db. Each new instance creates the
 * database and every mapped table if the file is absent, so the first context the server builds
 * also builds the schema. OnModelCreating sets the composite key of FuelTypeOnGasStation and names
 * every foreign key property explicitly. DataOfCamera and FuelType have no DbSet yet still get
 * tables, because Refueling, FuelTypeOnGasStation and RefuelingGun reference them.
 */
namespace Server
{
    using Microsoft.EntityFrameworkCore;
    
    public partial class elbemexEntities : DbContext
    {
        public elbemexEntities()
        {
            // EnsureCreated does nothing when the file already exists, even if its schema differs
            // from this model.
            Database.EnsureCreated();
        }
    
        protected override void OnConfiguring(DbContextOptionsBuilder optionsBuilder)
        {
            // Lazy-loading proxies load a virtual navigation such as Card.Client on first read
            // while the context is alive; the relative path puts the file in the process's working
            // directory, which is why each test server in its own folder starts with no database.
            optionsBuilder.UseLazyLoadingProxies().UseSqlite("Data Source=elbemex.db");
        }
    
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // One row per station and fuel type, so storing the same pair again has to update the
            // row instead of inserting a second.
            modelBuilder.Entity<FuelTypeOnGasStation>().HasKey(x => new { x.IDGasStation, x.IDFuelType });
            modelBuilder.Entity<FuelTypeOnGasStation>().HasOne(x => x.GasStation).WithMany(x => x.FuelTypeOnGasStation).HasForeignKey(x => x.IDGasStation);
            // WithMany() without an argument, because FuelType has no collection back to its
            // stations.
            modelBuilder.Entity<FuelTypeOnGasStation>().HasOne(x => x.FuelType).WithMany().HasForeignKey(x => x.IDFuelType);
            modelBuilder.Entity<RefuelingColumn>().HasOne(x => x.GasStation).WithMany().HasForeignKey(x => x.IDGasStation);
            modelBuilder.Entity<RefuelingGun>().HasOne(x => x.RefuelingColumn).WithMany(x => x.RefuelingGun).HasForeignKey(x => x.IDRefuelingColumn);
            modelBuilder.Entity<RefuelingGun>().HasOne(x => x.FuelType).WithMany().HasForeignKey(x => x.IDFuelType);
            modelBuilder.Entity<Refueling>().HasOne(x => x.Car).WithMany().HasForeignKey(x => x.IDCar);
            modelBuilder.Entity<Refueling>().HasOne(x => x.DataOfCamera).WithMany().HasForeignKey(x => x.IDDataOfCamera);
            modelBuilder.Entity<Refueling>().HasOne(x => x.RefuelingGun).WithMany(x => x.Refueling).HasForeignKey(x => x.IDRefulingGun);
            modelBuilder.Entity<Refueling>().HasMany(x => x.Payment).WithOne(x => x.Refueling).HasForeignKey(x => x.IDRefueling);
            modelBuilder.Entity<Payment>().HasOne(x => x.Card).WithMany().HasForeignKey(x => x.IDCard);
            // IDClient is nullable, so a car can be stored without owner and linked later.
            modelBuilder.Entity<Car>().HasOne(x => x.Client).WithMany().HasForeignKey(x => x.IDClient);
            // This relationship fills Client.Card; cards are found for a car by matching IDHolder
            // with the car's IDClient.
            modelBuilder.Entity<Card>().HasOne(x => x.Client).WithMany(x => x.Card).HasForeignKey(x => x.IDHolder);
        }
    
        public virtual DbSet<Car> Car { get; set; }
        public virtual DbSet<Card> Card { get; set; }
        public virtual DbSet<Client> Client { get; set; }
        public virtual DbSet<FuelTypeOnGasStation> FuelTypeOnGasStation { get; set; }
        public virtual DbSet<GasStation> GasStation { get; set; }
        public virtual DbSet<Payment> Payment { get; set; }
        public virtual DbSet<Refueling> Refueling { get; set; }
        public virtual DbSet<RefuelingColumn> RefuelingColumn { get; set; }
        public virtual DbSet<RefuelingGun> RefuelingGun { get; set; }
    }
}
