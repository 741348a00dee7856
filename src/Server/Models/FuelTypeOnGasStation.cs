/*
 * Stock and price of one fuel at one station; the context keys it on the pair IDGasStation,
 * IDFuelType, so each pair occurs once.
 */
namespace Server
{
    public partial class FuelTypeOnGasStation
    {
        public int IDGasStation { get; set; }
        public int IDFuelType { get; set; }
        public int AmountOfFuel { get; set; }
        public double Price { get; set; }
    
        public virtual FuelType FuelType { get; set; }
        public virtual GasStation GasStation { get; set; }
    }
}
