/*
 * A stored payment card with balance and type; the context joins Client through IDHolder, so a
 * null IDHolder leaves a card without holder.
 */
namespace Server
{
    using System;
    
    public partial class Card
    {
        public int CardID { get; set; }
        public string NumberCard { get; set; }
        public string CardExpDate { get; set; }
        public decimal Balance { get; set; }
        public int IDCardType { get; set; }
        public Nullable<int> IDCardIssuer { get; set; }
        public Nullable<int> IDHolder { get; set; }
    
        public virtual Client Client { get; set; }
    }
}
