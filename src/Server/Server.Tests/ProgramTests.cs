/*
 * End-to-end tests that start the built server as its own process through ServerProcess, call its
 * HTTP endpoints and read elbemex.db directly to check what was stored. Each test makes a new
 * ServerProcess, so each begins with no database and the first request makes the server create it.
 * Fuel types are inserted by SQL through AddFuelTypes, and some tests seed stations, columns,
 * guns, clients and cards by SQL too. Responses are compared as exact strings, so JSON field order
 * and number formatting matter.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using Xunit;

namespace Server.Tests {
    public class ProgramTests {
        [Fact]
        public void FirstRequestCreatesEveryTableAndAnUnknownStationIsNotFound() {
            using var server = new ServerProcess();
            // Right after the listening message no file exists, so the server builds its context
            // only when a request arrives.
            Assert.False(File.Exists(Path.Combine(server.WorkingDirectory, "elbemex.db")));

            // An unknown id answers a plain message rather than an HTTP error, and by then the
            // tables exist.
            Assert.Equal("АЗС не найдено", server.Get("getStationInfo?id=999"));
            // Every table the model maps, DataOfCamera and FuelType included; sqlite_sequence is
            // SQLite's own bookkeeping table and is left out.
            Assert.Equal("Car|Card|Client|DataOfCamera|FuelType|FuelTypeOnGasStation|GasStation|Payment|Refueling|RefuelingColumn|RefuelingGun",
                server.Query("SELECT group_concat(name, '|') FROM (SELECT name FROM sqlite_master WHERE type = 'table' AND name <> 'sqlite_sequence' ORDER BY name)"));

            // A non-numeric id fails with status 500; GetStringAsync raises HttpRequestException,
            // which .Result wraps in AggregateException.
            var error = Assert.Throws<AggregateException>(() => server.Get("getStationInfo?id=abc"));
            Assert.Equal(HttpStatusCode.InternalServerError, ((HttpRequestException)error.InnerException).StatusCode);
            // The same process still answers after the failed request.
            Assert.Equal("АЗС не найдено", server.Get("getStationInfo?id=999"));
        }

        [Fact]
        public void SetStationStoresFuelsAndUpdatesThemInTheSameRun() {
            using var server = new ServerProcess();
            server.AddFuelTypes();
            // Fuel type 9 is not in FuelType, and the answer is an empty body instead of the
            // success text.
            Assert.Equal("", server.Post("setStation", """{"GasStationID":9,"Address":"пр. Мира, 5","FuelInCurrentGasStation":[{"IDFuelType":9,"AmountOfFuel":1,"Price":1}]}"""));

            Assert.Equal("Выполненно", server.Post("setStation",
                """{"GasStationID":7,"Address":"ул. Ленина, 1","FuelInCurrentGasStation":[{"IDFuelType":1,"AmountOfFuel":1000,"Price":48.5},{"IDFuelType":2,"AmountOfFuel":500,"Price":52.3}]}"""));

            // Same station again: fuel 2 is repriced from 52.3 to 53.1 and fuel 3 added, while
            // fuel 1, absent from this post, is kept.
            Assert.Equal("Выполненно", server.Post("setStation",
                """{"GasStationID":7,"Address":"ул. Ленина, 1","FuelInCurrentGasStation":[{"IDFuelType":2,"AmountOfFuel":500,"Price":53.1},{"IDFuelType":3,"AmountOfFuel":800,"Price":60.0}]}"""));
            // NameFuelType is filled from FuelType, and the double 60 is written as 60.0 in JSON.
            Assert.Equal("""{"GasStationID":7,"Address":"ул. Ленина, 1","FuelInCurrentGasStation":[{"IDFuelType":1,"NameFuelType":"АИ-92","AmountOfFuel":1000,"Price":48.5},{"IDFuelType":2,"NameFuelType":"АИ-95","AmountOfFuel":500,"Price":53.1},{"IDFuelType":3,"NameFuelType":"ДТ","AmountOfFuel":800,"Price":60.0}]}""",
                server.Get("getStationInfo?id=7"));
            // One row per fuel, so fuel 2 was updated, not duplicated; invariant Convert.ToString
            // prints the stored 60.0 as 60.
            Assert.Equal("7|1|1000|48.5\n7|2|500|53.1\n7|3|800|60", server.Query("SELECT * FROM FuelTypeOnGasStation ORDER BY IDFuelType"));
        }

        [Fact]
        public void StationsListsEveryStationSellingTheFuelEvenByAnEncodedName() {
            using var server = new ServerProcess();
            server.AddFuelTypes();
            // Station 8 also sells fuel 1, which must not show up in the АИ-95 list.
            server.Query("""
                INSERT INTO GasStation VALUES (7, 'ул. Ленина, 1'), (8, 'пр. Мира, 5');
                INSERT INTO FuelTypeOnGasStation VALUES (7, 2, 500, 52.3), (8, 1, 100, 48), (8, 2, 300, 54);
                """);

            // The fuel is matched by its name, percent-encoded here, and each station reports only
            // that fuel's price: 52.3 at 7, 54 at 8, written as 54.0.
            Assert.Equal("""[{"GasStationID":7,"Address":"ул. Ленина, 1","Price":52.3},{"GasStationID":8,"Address":"пр. Мира, 5","Price":54.0}]""",
                server.Get("stations?fuel=" + Uri.EscapeDataString("АИ-95")));
            // An unknown fuel name answers an empty array, not an error.
            Assert.Equal("[]", server.Get("stations?fuel=Газ"));
        }

        [Fact]
        public void FindOrAddCarStoresAnUnknownCarAndListsTheCardsOfAKnownOne() {
            using var server = new ServerProcess();

            // An unknown number is stored as car 1 and answered with CardOfCars null.
            Assert.Equal("""{"CarID":1,"CarNumber":"А123ВС77","VolumeTank":null,"CardOfCars":null}""", server.Post("FindOrAddCar", """{"CarNumber":"А123ВС77"}"""));
            // The second call finds the car and lists its cards, none yet, as an empty array
            // instead of null.
            Assert.Equal("""{"CarID":1,"CarNumber":"А123ВС77","VolumeTank":null,"CardOfCars":[]}""", server.Post("FindOrAddCar", """{"CarNumber":"А123ВС77"}"""));
            // Still one row; the null VolumeTank and IDClient print as empty fields.
            Assert.Equal("1|А123ВС77||", server.Query("SELECT * FROM Car"));

            // Client 5 holds both cards and owns car 2; card 2 has no expiry and no issuer.
            server.Query("""
                INSERT INTO Client VALUES (5, 'Петров', 'Пётр');
                INSERT INTO Card VALUES (1, '5555', '01/29', '100.5', 2, 1, 5), (2, '777', NULL, '10', 3, NULL, 5);
                INSERT INTO Car VALUES (2, 'В456ОР99', 50, 5);
                """);
            // Cards come through the car's owner; CardHolder joins LastName and Name with a space,
            // Balance 10 is written as 10.0, and null fields stay null.
            Assert.Equal("""{"CarID":2,"CarNumber":"В456ОР99","VolumeTank":50,"CardOfCars":[{"CardID":1,"NumberCard":"5555","CardExpDate":"01/29","Balance":100.5,"IDCardType":2,"IDCardIssuer":1,"CardHolder":"Петров Пётр"},{"CardID":2,"NumberCard":"777","CardExpDate":null,"Balance":10.0,"IDCardType":3,"IDCardIssuer":null,"CardHolder":"Петров Пётр"}]}""",
                server.Post("FindOrAddCar", """{"CarNumber":"В456ОР99"}"""));
        }

        /// <summary>
        /// Builds a PostDataOfPayment body for 30 units of fuel 2 at station 7 for car 1 with
        /// session key s1; expiry 12/28, type 2, issuer 1 and holder are fixed, and the $$$ raw
        /// string takes triple braces for its holes.
        /// </summary>
        static string Payment(int cardID, string numberCard, int balance, int price, string transactionCode) =>
            $$$"""{"PriceRefueling":{{{price}}},"Status":true,"TransactionCode":"{{{transactionCode}}}","RootDataOfCard":{"CardID":{{{cardID}}},"NumberCard":"{{{numberCard}}}","CardExpDate":"12/28","Balance":{{{balance}}},"IDCardType":2,"IDCardIssuer":1,"CardHolder":"Иванов Иван"},"RootDataOfRefuling":{"Car":{"CarID":1,"CarNumber":"А123ВС77"},"CurrentFuelID":2,"GasStationID":7,"VolumeFuel":30,"DataOfCamera":{"CarNumber":"А123ВС77"},"KeySession":"s1"}}""";

        [Fact]
        public void PaymentsStoreTheRefuelingChargeTheCardAndFeedOneBonusCard() {
            using var server = new ServerProcess();
            server.AddFuelTypes();
            // Station 7 holds 500 units of fuel 2 at 55, and two columns there get one gun each.
            server.Post("setStation", """{"GasStationID":7,"Address":"ул. Ленина, 1","FuelInCurrentGasStation":[{"IDFuelType":2,"AmountOfFuel":500,"Price":55}]}""");
            server.Query("INSERT INTO RefuelingColumn VALUES (1, 7), (2, 7); INSERT INTO RefuelingGun VALUES (1, 1, 1), (2, 2, 2);");
            // Car 1 is stored without owner, ready for the first payment to link one.
            server.Post("FindOrAddCar", """{"CarNumber":"А123ВС77"}""");

            // cardID 0 is not stored yet, so the server saves this card as card 1.
            Assert.Equal("Оплата прошла успешно", server.Post("PostDataOfPayment", Payment(0, "4111111111111111", 5000, 1650, "T1")));
            // One refueling row holding the 30 units and session key s1.
            Assert.Equal("1|1|30|1|s1|2", server.Query("SELECT * FROM Refueling"));
            Assert.Equal("1|А123ВС77", server.Query("SELECT * FROM DataOfCamera"));
            // Payment 1 ties refueling 1 to card 1 with 1650, status stored as 1, and code T1.
            Assert.Equal("1|1|1|1650.0|1|T1", server.Query("SELECT * FROM Payment"));
            // Card 1 is charged 5000 − 1650 = 3350, and a type 3 card with balance 10 and no
            // expiry is created for the same holder.
            Assert.Equal("1|12/28|3350.0|2|1\n2||10.0|3|1", server.Query("SELECT CardID, CardExpDate, Balance, IDCardType, IDHolder FROM Card"));
            // CardHolder "Иванов Иван" is split into LastName and Name.
            Assert.Equal("1|Иванов|Иван", server.Query("SELECT * FROM Client"));
            // The car now points to that new client.
            Assert.Equal("1|А123ВС77||1", server.Query("SELECT * FROM Car"));
            // The stock of fuel 2 drops by the 30 units: 500 − 30 = 470.
            Assert.Equal("470", server.Query("SELECT AmountOfFuel FROM FuelTypeOnGasStation"));

            // Card 1 again, with the holder name in Latin capitals: 3350 − 1000 = 2350, and the
            // type 3 card grows from 10 to 40 instead of a new one being made.
            Assert.Equal("Оплата прошла успешно", server.Post("PostDataOfPayment", Payment(1, "4111111111111111", 3350, 1000, "T2").Replace("Иванов Иван", "IVANOV IVAN")));
            Assert.Equal("1|2350.0|2\n2|40.0|3", server.Query("SELECT CardID, Balance, IDCardType FROM Card"));

            // A new number with cardID 0 becomes card 3 at 3000 − 500 = 2500, while the bonus
            // still goes to card 2, now 55.
            Assert.Equal("Оплата прошла успешно", server.Post("PostDataOfPayment", Payment(0, "5222222222222222", 3000, 500, "T3")));
            Assert.Equal("1|2350.0|2\n2|55.0|3\n3|2500.0|2", server.Query("SELECT CardID, Balance, IDCardType FROM Card"));
            // FindOrAddCar lists the type 3 card among the car's cards with its new balance.
            Assert.Contains("\"Balance\":55.0,\"IDCardType\":3,", server.Post("FindOrAddCar", """{"CarNumber":"А123ВС77"}"""));
        }
    }
}
