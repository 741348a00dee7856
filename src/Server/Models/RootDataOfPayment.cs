/*
 * Plain payment data nesting the card and refueling as Root data objects, with price, status flag
 * and transaction code.
 */
namespace Server {
    public class RootDataOfPayment {

        #region Properties
        public int PaymentID { get; set; }
        public decimal PriceRefueling { get; set; }
        public bool Status { get; set; }
        public string TransactionCode { get; set; }
        public RootDataOfCard RootDataOfCard { get; set; }
        public RootDataOfRefuling RootDataOfRefuling { get; set; }
        #endregion
    }
}
