/*
 * A card holder; the constructor starts Card empty, so a new client's inverse collection, filled
 * through Card.IDHolder, is not null.
 */
namespace Server
{
    using System.Collections.Generic;
    
    public partial class Client
    {
        public Client()
        {
            this.Card = new HashSet<Card>();
        }
    
        public int ClientID { get; set; }
        public string LastName { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<Card> Card { get; set; }
    }
}
