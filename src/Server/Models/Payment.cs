/*
 * One charge against a card for a refueling, with amount, success flag and transaction code,
 * joined to Card by IDCard and to Refueling by IDRefueling.
 */
namespace Server
{
    public partial class Payment
    {
        public int PaymentID { get; set; }
        public int IDRefueling { get; set; }
        public int IDCard { get; set; }
        public decimal PriceRefueling { get; set; }
        public bool Status { get; set; }
        public string TransactionCode { get; set; }
    
        public virtual Card Card { get; set; }
        public virtual Refueling Refueling { get; set; }
    }
}
