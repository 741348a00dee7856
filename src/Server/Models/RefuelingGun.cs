/*
 * Entity for one refueling gun: it belongs to a column through IDRefuelingColumn, dispenses one
 * fuel type through IDFuelType, and keeps its refuelings in a collection started empty.
 */
namespace Server
{
    using System.Collections.Generic;
    
    public partial class RefuelingGun
    {
        public RefuelingGun()
        {
            this.Refueling = new HashSet<Refueling>();
        }
    
        public int RefuelingGunID { get; set; }
        public int IDRefuelingColumn { get; set; }
        public int IDFuelType { get; set; }
    
        public virtual FuelType FuelType { get; set; }
        public virtual ICollection<Refueling> Refueling { get; set; }
        public virtual RefuelingColumn RefuelingColumn { get; set; }
    }
}
