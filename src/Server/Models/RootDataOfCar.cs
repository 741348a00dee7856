/*
 * Plain car data with its cards nested as RootDataOfCard items; VolumeTank may be null.
 */
using System.Collections.Generic;

namespace Server {

    public class RootDataOfCar {
        #region Properties
        public int CarID { get; set; }
        public string CarNumber { get; set; }
        public int? VolumeTank { get; set; }
        public List<RootDataOfCard> CardOfCars { get; set; }
        #endregion
    }
}
