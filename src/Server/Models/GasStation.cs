/*
 * A station and its fuels; the constructor starts FuelTypeOnGasStation empty, and the context
 * fills it through FuelTypeOnGasStation.IDGasStation.
 */
namespace Server
{
    using System.Collections.Generic;
    
    public partial class GasStation
    {
        public GasStation()
        {
            this.FuelTypeOnGasStation = new HashSet<FuelTypeOnGasStation>();
        }
    
        public int GasStationID { get; set; }
        public string Address { get; set; }
    
        public virtual ICollection<FuelTypeOnGasStation> FuelTypeOnGasStation { get; set; }
    }
}
