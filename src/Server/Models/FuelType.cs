/*
 * A fuel name keyed by FuelTypeID; stations reach it through FuelTypeOnGasStation.
 */
namespace Server
{
    public partial class FuelType
    {
        public int FuelTypeID { get; set; }
        public string NameFuelType { get; set; }
    }
}
