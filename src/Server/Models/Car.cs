/*
 * A stored car with its number, optional tank volume and optional owner, joined to Client through
 * IDClient.
 */
namespace Server
{
    using System;
    
    public partial class Car
    {
        public int CarID { get; set; }
        public string CarNumber { get; set; }
        public Nullable<int> VolumeTank { get; set; }
        public Nullable<int> IDClient { get; set; }
    
        public virtual Client Client { get; set; }
    }
}
