/*
 * Plain record of one gas station's address and a fuel price there.
 */
namespace Server {
    public class RootFuelInStation {

        #region Properties
        public int GasStationID { get; set; }
        public string Address { get; set; }
        public double Price { get; set; }
        #endregion
    }
}
