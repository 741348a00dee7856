/*
 * Entity for a fuel column at one gas station, owning a collection of refueling guns that the
 * constructor starts as empty.
 */
namespace Server
{
    using System.Collections.Generic;
    
    public partial class RefuelingColumn
    {
        public RefuelingColumn()
        {
            this.RefuelingGun = new HashSet<RefuelingGun>();
        }
    
        public int RefuelingColumnID { get; set; }
        public int IDGasStation { get; set; }
    
        public virtual GasStation GasStation { get; set; }
        public virtual ICollection<RefuelingGun> RefuelingGun { get; set; }
    }
}
