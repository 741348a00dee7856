/*
 * Plain card data; the expiry date is kept as a string, and IDCardIssuer, unlike IDCardType, may
 * be null.
 */
namespace Server {
    public class RootDataOfCard {
        #region Properties
        public int CardID { get; set; }
        public string NumberCard { get; set; }
        public string CardExpDate { get; set; }
        public decimal Balance { get; set; }
        public int IDCardType { get; set; }
        public int? IDCardIssuer { get; set; }
        public string CardHolder { get; set; }
        #endregion
    }
}
