/*
 * Plain gas station data with its address and a list of FuelInCurrentGasStation entries.
 */
using System.Collections.Generic;

namespace Server {
    public class RootDataOfGasStation {

        #region Properties
        public int GasStationID { get; set; }
        public string Address { get; set; }
        public List<FuelInCurrentGasStation> FuelInCurrentGasStation { get; set; }
        #endregion
    }
}
