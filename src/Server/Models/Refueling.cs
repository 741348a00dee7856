/*
 * Entity for one refueling record: foreign-key IDs sit beside matching virtual navigation
 * properties, and its payments form a child collection.
 */
namespace Server
{
    using System;
    using System.Collections.Generic;
    
    public partial class Refueling
    {
        public Refueling()
        {
            // Starts empty, so Payment is not null on a freshly built instance.
            this.Payment = new HashSet<Payment>();
        }
    
        public int RefuelingID { get; set; }
        public Nullable<int> IDCar { get; set; }
        public int VolumeFuel { get; set; }
        public Nullable<int> IDDataOfCamera { get; set; }
        public string KeySession { get; set; }
        public int IDRefulingGun { get; set; }
    
        public virtual Car Car { get; set; }
        public virtual DataOfCamera DataOfCamera { get; set; }
        public virtual ICollection<Payment> Payment { get; set; }
        public virtual RefuelingGun RefuelingGun { get; set; }
    }
}
