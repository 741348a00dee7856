/*
 * A fuel type's name, stock and price in one flat, unmapped row, as getStationInfo answers them.
 */
namespace Server {
    public class FuelInCurrentGasStation {

        #region Properties
        public int IDFuelType { get; set; }
        public string NameFuelType { get; set; }
        public int AmountOfFuel { get; set; }
        public double Price { get; set; }
        #endregion
    }
}
