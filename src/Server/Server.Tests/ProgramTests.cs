using System;
using System.IO;
using Xunit;

namespace Server.Tests {
    public class ProgramTests {
        [Fact]
        public void FirstRequestCreatesEveryTableAndAnUnknownStationIsNotFound() {
            using var server = new ServerProcess();
            Assert.False(File.Exists(Path.Combine(server.WorkingDirectory, "elbemex.db")));

            Assert.Equal("АЗС не найдено", server.Get("getStationInfo?id=999"));
            Assert.Equal("Car|Card|Client|DataOfCamera|FuelType|FuelTypeOnGasStation|GasStation|Payment|Refueling|RefuelingColumn|RefuelingGun",
                server.Query("SELECT group_concat(name, '|') FROM (SELECT name FROM sqlite_master WHERE type = 'table' AND name <> 'sqlite_sequence' ORDER BY name)"));
        }

        [Fact]
        public void SetStationStoresFuelsAndUpdatesThemInTheSameRun() {
            using var server = new ServerProcess();
            server.AddFuelTypes();

            Assert.Equal("Выполненно", server.Post("setStation",
                """{"GasStationID":7,"Address":"ул. Ленина, 1","FuelInCurrentGasStation":[{"IDFuelType":1,"AmountOfFuel":1000,"Price":48.5},{"IDFuelType":2,"AmountOfFuel":500,"Price":52.3}]}"""));
            Assert.Equal("""{"GasStationID":7,"Address":"ул. Ленина, 1","FuelInCurrentGasStation":[{"IDFuelType":1,"NameFuelType":"АИ-92","AmountOfFuel":1000,"Price":48.5},{"IDFuelType":2,"NameFuelType":"АИ-95","AmountOfFuel":500,"Price":52.3}]}""",
                server.Get("getStationInfo?id=7"));

            Assert.Equal("Выполненно", server.Post("setStation",
                """{"GasStationID":7,"Address":"ул. Ленина, 1","FuelInCurrentGasStation":[{"IDFuelType":2,"AmountOfFuel":500,"Price":53.1},{"IDFuelType":3,"AmountOfFuel":800,"Price":60.0}]}"""));
            Assert.Equal("""{"GasStationID":7,"Address":"ул. Ленина, 1","FuelInCurrentGasStation":[{"IDFuelType":1,"NameFuelType":"АИ-92","AmountOfFuel":1000,"Price":48.5},{"IDFuelType":2,"NameFuelType":"АИ-95","AmountOfFuel":500,"Price":53.1},{"IDFuelType":3,"NameFuelType":"ДТ","AmountOfFuel":800,"Price":60.0}]}""",
                server.Get("getStationInfo?id=7"));
            Assert.Equal("7|ул. Ленина, 1", server.Query("SELECT * FROM GasStation"));
            Assert.Equal("7|1|1000|48.5\n7|2|500|53.1\n7|3|800|60", server.Query("SELECT * FROM FuelTypeOnGasStation ORDER BY IDFuelType"));
        }

        [Fact]
        public void StationsListsEveryStationSellingTheFuelEvenByAnEncodedName() {
            using var server = new ServerProcess();
            server.AddFuelTypes();
            server.Query("""
                INSERT INTO GasStation VALUES (7, 'ул. Ленина, 1'), (8, 'пр. Мира, 5');
                INSERT INTO FuelTypeOnGasStation VALUES (7, 2, 500, 52.3), (8, 1, 100, 48), (8, 2, 300, 54);
                """);

            Assert.Equal("""[{"GasStationID":7,"Address":"ул. Ленина, 1","Price":52.3},{"GasStationID":8,"Address":"пр. Мира, 5","Price":54.0}]""",
                server.Get("stations?fuel=" + Uri.EscapeDataString("АИ-95")));
            Assert.Equal("[]", server.Get("stations?fuel=Газ"));
        }

        [Fact]
        public void FindOrAddCarStoresAnUnknownCarAndListsTheCardsOfAKnownOne() {
            using var server = new ServerProcess();

            Assert.Equal("""{"CarID":1,"CarNumber":"А123ВС77","VolumeTank":null,"CardOfCars":null}""", server.Post("FindOrAddCar", """{"CarNumber":"А123ВС77"}"""));
            Assert.Equal("""{"CarID":1,"CarNumber":"А123ВС77","VolumeTank":null,"CardOfCars":[]}""", server.Post("FindOrAddCar", """{"CarNumber":"А123ВС77"}"""));
            Assert.Equal("1|А123ВС77||", server.Query("SELECT * FROM Car"));

            server.Query("""
                INSERT INTO Client VALUES (5, 'Петров', 'Пётр');
                INSERT INTO Card VALUES (1, '5555', '01/29', '100.5', 2, 1, 5), (2, '777', NULL, '10', 3, NULL, 5);
                INSERT INTO Car VALUES (2, 'В456ОР99', 50, 5);
                """);
            Assert.Equal("""{"CarID":2,"CarNumber":"В456ОР99","VolumeTank":50,"CardOfCars":[{"CardID":1,"NumberCard":"5555","CardExpDate":"01/29","Balance":100.5,"IDCardType":2,"IDCardIssuer":1,"CardHolder":"Петров Пётр"},{"CardID":2,"NumberCard":"777","CardExpDate":null,"Balance":10.0,"IDCardType":3,"IDCardIssuer":null,"CardHolder":"Петров Пётр"}]}""",
                server.Post("FindOrAddCar", """{"CarNumber":"В456ОР99"}"""));
        }
    }
}
