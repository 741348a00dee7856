/*
 * Plain refueling data: unlike the Refueling entity, it nests the car as RootDataOfCar and carries
 * fuel and gas station IDs directly.
 */
namespace Server {
    public class RootDataOfRefuling {
        #region Properties
        public int RefuelingID { get; set; }
        public RootDataOfCar Car { get; set; }
        public int CurrentFuelID { get; set; }
        public int GasStationID { get; set; }
        public int VolumeFuel { get; set; }
        public DataOfCamera DataOfCamera { get; set; }
        public string KeySession { get; set; }
        #endregion
    }
}
