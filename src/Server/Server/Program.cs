using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
namespace Server
{
    class Program
    {
        /// <summary>
        /// A single context is shared by every request for the life of the process. Entities it
        /// tracks stay tracked between requests, which is why the error handler clears its change
        /// tracker.
        /// </summary>
        public static elbemexEntities db = new elbemexEntities();

        /// <summary>
        /// Listen is async void, so it returns to Main at its first await. Console.Read then keeps
        /// the process from exiting while the loop keeps running.
        /// </summary>
        static void Main(string[] args)
        {
            
            Listen();
            Console.Read();
        }

        /// <summary>
        /// The loop never ends, so the listener is never stopped once started.
        /// </summary>
        public static async void Listen()
        {
            HttpListener httpListener = new HttpListener();
            httpListener.Prefixes.Add("http://127.0.0.1:8080/");

            httpListener.Start();
            Console.WriteLine("Ожидание подключений...");
            while (true)
            {
                    
                    // This await is outside the try, so the catch below covers only the handling
                    // of a request that has already been accepted.
                    var context = await httpListener.GetContextAsync();
                    try
                    {
                    var request = context.Request;


                    // The route checks are separate ifs on substrings of RawUrl, so each URL is
                    // tested against every route. Each matched route closes its own output stream.
                    if (request.RawUrl.Contains("/stations?fuel") && request.HttpMethod == "GET")
                    {
                        

                        // Takes the text between the first and second '=' and URL-decodes it, so
                        // /stations?fuel=Diesel gives Diesel. A URL with no '=' makes index 1
                        // throw, which lands in the 500 handler.
                        string NameFuel = WebUtility.UrlDecode(request.RawUrl.Split('=')[1]);
                        HttpListenerResponse response = context.Response;
                        var companyList = new List<RootFuelInStation>();




                        // Selects each fuel-on-station row whose fuel type name equals the decoded
                        // name exactly. An unknown name yields an empty list, which is serialized
                        // as [].
                        var ListFindStationAtFuel = (from x in db.FuelTypeOnGasStation
                                                     where x.FuelType.NameFuelType == NameFuel
                                                     select x).ToList();

                        foreach (var item in ListFindStationAtFuel)
                        {
                            // Address is read through each row's GasStation navigation.
                            companyList.Add(new RootFuelInStation { GasStationID = item.IDGasStation, Address = item.GasStation.Address, Price = item.Price });
                        }

                        string answer = JsonConvert.SerializeObject(companyList);


                        var buffer = Encoding.UTF8.GetBytes(answer);

                        // The content length is set before anything is written, and closing the
                        // stream completes the response.
                        response.ContentLength64 = buffer.Length;
                        var toSend = response.OutputStream;
                        toSend.Write(buffer, 0, buffer.Length);
                        toSend.Close();
                        Console.WriteLine($"{answer}");
                    }

                    if (request.RawUrl.Contains("/getStationInfo?id") && request.HttpMethod == "GET")
                    {
                        // Convert.ToInt32 throws on non-numeric text such as id=abc, and that
                        // lands in the catch and returns 500.
                        int id = Convert.ToInt32(request.RawUrl.Split('=')[1]);
                        // Find looks up by primary key and checks entities already tracked by the
                        // shared context before it queries the database.
                        var FindGasStation = db.GasStation.Find(id);


                        // A missing station gets a plain-text message with the default 200 status
                        // instead of JSON.
                        if (FindGasStation == null)
                        {
                            HttpListenerResponse response = context.Response;
                            var buffer = Encoding.UTF8.GetBytes($"АЗС не найдено");

                            response.ContentLength64 = buffer.Length;
                            var toSend = response.OutputStream;
                            toSend.Write(buffer, 0, buffer.Length);
                            toSend.Close();

                            Console.WriteLine($"АЗС не найдено");

                        }
                        else
                        {
                            RootDataOfGasStation dataOfGasStation = new RootDataOfGasStation();
                            dataOfGasStation.GasStationID = FindGasStation.GasStationID;
                            dataOfGasStation.Address = FindGasStation.Address;

                            List<FuelInCurrentGasStation> DataFuelInGasStation = new List<FuelInCurrentGasStation>();
                            // Walks the station's fuel rows through its navigation collection and
                            // copies the name, amount and price of each.
                            foreach (var item in FindGasStation.FuelTypeOnGasStation)
                            {
                                DataFuelInGasStation.Add(new FuelInCurrentGasStation { IDFuelType = item.IDFuelType, AmountOfFuel = item.AmountOfFuel, Price = item.Price, NameFuelType = item.FuelType.NameFuelType });
                            }
                            dataOfGasStation.FuelInCurrentGasStation = DataFuelInGasStation;

                            string answer = JsonConvert.SerializeObject(dataOfGasStation);

                            var buffer = Encoding.UTF8.GetBytes(answer);

                            HttpListenerResponse response = context.Response;
                            response.ContentLength64 = buffer.Length;
                            var toSend = response.OutputStream;
                            toSend.Write(buffer, 0, buffer.Length);
                            toSend.Close();

                            Console.WriteLine($"{answer}");



                        }


                       
                    }

                    // Inserts or updates a station and its fuel rows from a JSON body shaped like
                    // the station-info reply.
                    if (request.RawUrl.Contains("/setStation") && request.HttpMethod == "POST")
                    {


                        var stream = new System.IO.StreamReader(request.InputStream, Encoding.UTF8);
                        var body = await stream.ReadToEndAsync();


                        // An empty body deserializes to null, so the next access throws into the
                        // 500 handler.
                        var dataOfGasStation = JsonConvert.DeserializeObject<RootDataOfGasStation>(body);


                        var FindGasStation = db.GasStation.Find(dataOfGasStation.GasStationID);


                        // For a new station, the station and every listed fuel row are added and
                        // then saved together by one SaveChanges.
                        if (FindGasStation == null)
                        {
                            GasStation gasStation = new GasStation()
                            {

                                GasStationID = dataOfGasStation.GasStationID,
                                Address = dataOfGasStation.Address
                            
                            
                            };
                            db.GasStation.Add(gasStation);
                            foreach (var item in dataOfGasStation.FuelInCurrentGasStation)
                            {
                                FuelTypeOnGasStation FuelTypeOnGasStation = new FuelTypeOnGasStation()
                                {
                                    IDGasStation = gasStation.GasStationID,
                                    IDFuelType = item.IDFuelType,
                                    AmountOfFuel = item.AmountOfFuel,
                                    Price = item.Price
                                };
                                db.FuelTypeOnGasStation.Add(FuelTypeOnGasStation);
                                // Loads the FuelType navigation of the newly added row using its
                                // IDFuelType.
                                db.Entry(FuelTypeOnGasStation).Reference(x => x.FuelType).Load();
                            }
                            db.SaveChanges();
                        }
                        else
                        {

                            // Assigning the key the station was found by leaves the key unchanged,
                            // so only Address and the listed fuel rows change. Fuel rows not
                            // listed in the body are kept as they are.
                            FindGasStation.GasStationID = dataOfGasStation.GasStationID;
                            FindGasStation.Address = dataOfGasStation.Address;
                            foreach (var item in dataOfGasStation.FuelInCurrentGasStation)
                            {


                                // Matches on the pair of station and fuel type, so each listed
                                // fuel type is either inserted or updated in place.
                                var FindInGasStation = db.FuelTypeOnGasStation.FirstOrDefault(x => x.IDGasStation == FindGasStation.GasStationID && x.IDFuelType == item.IDFuelType);
                                if (FindInGasStation == null)
                                {
                                    FuelTypeOnGasStation FuelTypeOnGasStation = new FuelTypeOnGasStation()
                                    {
                                        IDGasStation = FindGasStation.GasStationID,
                                        IDFuelType = item.IDFuelType,
                                        AmountOfFuel = item.AmountOfFuel,
                                        Price = item.Price
                                    };
                                    db.FuelTypeOnGasStation.Add(FuelTypeOnGasStation);
                                    db.Entry(FuelTypeOnGasStation).Reference(x => x.FuelType).Load();

                                }
                                else
                                {
                                    FindInGasStation.Price = item.Price;
                                    FindInGasStation.AmountOfFuel = item.AmountOfFuel;

                                }

                                // Saves after each fuel item, so a failure partway through keeps
                                // the items that were already saved.
                                db.SaveChanges();
                            }


                        }

                        HttpListenerResponse response = context.Response;
                        var buffer = Encoding.UTF8.GetBytes($"Выполненно");

                        response.ContentLength64 = buffer.Length;
                        var toSend = response.OutputStream;
                        toSend.Write(buffer, 0, buffer.Length);
                        toSend.Close();
                        Console.WriteLine("Выполненно");
                    }

                    // Looks up a car by the plate number in the camera payload and creates the
                    // car, with no tank volume and no client, when the plate is unknown.
                    if (request.RawUrl.Contains("/FindOrAddCar") && request.HttpMethod == "POST")
                    {

                        var stream = new System.IO.StreamReader(request.InputStream, Encoding.UTF8);
                        var body = await stream.ReadToEndAsync();

                        var dataOfCamera = JsonConvert.DeserializeObject<DataOfCamera>(body);
                        var FindCar = db.Car.FirstOrDefault(x => x.CarNumber == dataOfCamera.CarNumber);
                        RootDataOfCar dataOfCar = new RootDataOfCar();
                        if (FindCar == null)
                        {
                            Car car = new Car() { CarNumber = dataOfCamera.CarNumber, VolumeTank = null, IDClient = null };

                            db.Car.Add(car);
                            // The car is saved before the reply is built, so the reply carries the
                            // CarID as stored. A new car is returned with CardOfCars set to null.
                            db.SaveChanges();

                            dataOfCar = new RootDataOfCar() { CarID = car.CarID, CarNumber = car.CarNumber, VolumeTank = car.VolumeTank, CardOfCars = null };
                        }
                        else
                        {

                            List<RootDataOfCard> CardOfCars = new List<RootDataOfCard>();

                            // A car linked to a client returns all of that client's cards. An
                            // existing car with no client returns an empty list, whereas a new car
                            // returns null.
                            if (FindCar.IDClient != null)
                            {

                                foreach (var item in FindCar.Client.Card.ToList())
                                {
                                    // CardHolder is built as the last name, a space and the first
                                    // name. The payment route splits it back on spaces in that
                                    // same order.
                                    CardOfCars.Add(new RootDataOfCard
                                    {
                                        CardID = item.CardID,
                                        CardExpDate = item.CardExpDate,
                                        Balance = item.Balance,
                                        CardHolder = $"{item.Client.LastName} {item.Client.Name}",
                                        IDCardIssuer = item.IDCardIssuer,
                                        IDCardType = item.IDCardType,
                                        NumberCard = item.NumberCard




                                    });

                                }

                            }

                            dataOfCar = new RootDataOfCar() { CarID = FindCar.CarID, CarNumber = FindCar.CarNumber, VolumeTank = FindCar.VolumeTank, CardOfCars = CardOfCars };

                        }
                        string answer = JsonConvert.SerializeObject(dataOfCar);

                        var buffer = Encoding.UTF8.GetBytes(answer);

                        HttpListenerResponse response = context.Response;
                        response.ContentLength64 = buffer.Length;
                        var toSend = response.OutputStream;
                        toSend.Write(buffer, 0, buffer.Length);
                        toSend.Close();
                        Console.WriteLine(answer);
                    }
                    // Records a refueling and its payment, reduces the fuel stock and the card
                    // balance, links the car to a client and keeps a bonus card up to date.
                    if (request.RawUrl.Contains("PostDataOfPayment") && request.HttpMethod == "POST")
                    {


                        var stream = new System.IO.StreamReader(request.InputStream, Encoding.UTF8);
                        var body = await stream.ReadToEndAsync();

                        var dataOfPayment = JsonConvert.DeserializeObject<RootDataOfPayment>(body);

                        // Picks the first column at the station that has a gun for the requested
                        // fuel, then that column's gun for that fuel.
                        var RefuelingColumn = db.RefuelingColumn.FirstOrDefault(x => x.IDGasStation == dataOfPayment.RootDataOfRefuling.GasStationID && x.RefuelingGun.Any(y => y.IDFuelType == dataOfPayment.RootDataOfRefuling.CurrentFuelID));
                        var RefulingGun = db.RefuelingGun.FirstOrDefault(x => x.IDFuelType == dataOfPayment.RootDataOfRefuling.CurrentFuelID && x.IDRefuelingColumn == RefuelingColumn.RefuelingColumnID);



                        Refueling refueling = new Refueling() { IDCar = dataOfPayment.RootDataOfRefuling.Car.CarID, VolumeFuel = dataOfPayment.RootDataOfRefuling.VolumeFuel, DataOfCamera = dataOfPayment.RootDataOfRefuling.DataOfCamera, KeySession = dataOfPayment.RootDataOfRefuling.KeySession, IDRefulingGun = RefulingGun.RefuelingGunID };

                        db.Refueling.Add(refueling);

                        var card = db.Card.FirstOrDefault(x => x.CardID == dataOfPayment.RootDataOfCard.CardID);
                        // CardHolder must hold at least two space-separated words: "Last First"
                        // gives LastName Last and Name First. A single word makes index 1 throw.
                        string LastName = dataOfPayment.RootDataOfCard.CardHolder.Split(' ')[0];
                        string Name = dataOfPayment.RootDataOfCard.CardHolder.Split(' ')[1];

                        var FindClient = db.Client.FirstOrDefault(x => x.LastName == LastName && x.Name == Name);

                        // When the card id is unknown, a new card is created with the posted
                        // balance minus the price, for example 500 - 120 = 380. It is attached to
                        // the client found by name, or to a new client if none is found. An
                        // existing card is debited separately below.
                        Payment payment = new Payment() { Refueling = refueling, PriceRefueling = dataOfPayment.PriceRefueling, Status = dataOfPayment.Status, TransactionCode = dataOfPayment.TransactionCode, Card = card ?? new Card() { NumberCard = dataOfPayment.RootDataOfCard.NumberCard, CardExpDate = dataOfPayment.RootDataOfCard.CardExpDate, Balance = dataOfPayment.RootDataOfCard.Balance - dataOfPayment.PriceRefueling, IDCardType = dataOfPayment.RootDataOfCard.IDCardType, IDCardIssuer=dataOfPayment.RootDataOfCard.IDCardIssuer, Client = FindClient ?? new Client() {LastName = LastName, Name=Name } } };
                        
                        
                        

                        db.Payment.Add(payment);

                        var FindFuelOnCurrentGaStation = db.FuelTypeOnGasStation.FirstOrDefault(x => x.IDGasStation == dataOfPayment.RootDataOfRefuling.GasStationID && x.IDFuelType == dataOfPayment.RootDataOfRefuling.CurrentFuelID);
                        // The stock is reduced by the dispensed volume, for example 1000 - 40 =
                        // 960.
                        FindFuelOnCurrentGaStation.AmountOfFuel = FindFuelOnCurrentGaStation.AmountOfFuel - dataOfPayment.RootDataOfRefuling.VolumeFuel;

                       
                            if (card != null)
                            {
                                card.Balance = card.Balance-dataOfPayment.PriceRefueling;
                            }

                        // The first save writes the refueling, the payment, the stock change, the
                        // card change and any new card and client. After it, a newly created
                        // client has its ClientID for use below.
                        db.SaveChanges();

                        // Takes the client of the card that was actually used, whether that card
                        // already existed or was newly created.
                        FindClient = payment.Card.Client;

                        var car = db.Car.Find(dataOfPayment.RootDataOfRefuling.Car.CarID);

                        // Only a car with no client yet is linked, and an existing link is never
                        // replaced.
                        if (car.IDClient==null)
                        {

                            car.IDClient = FindClient.ClientID;
                        }
                        // Payments with card type 2 earn a bonus on the holder's type 3 card. A
                        // missing bonus card is created with a balance of 10, and an existing one
                        // gains 3% of the price, for example 200 * 3 / 100 = 6.
                        if (dataOfPayment.RootDataOfCard.IDCardType==2)
                        {
                            var BonusCard = db.Card.FirstOrDefault(x => x.IDHolder == FindClient.ClientID && x.IDCardType==3);

                            if (BonusCard==null)
                            {

                                Random random = new Random();
                                string NumberCard = "";
                                // Builds a seven-character card number from random digits.
                                for (int i = 0; i < 7; i++)
                                {

                                    NumberCard += random.Next(0, 9);

                                }



                                Card card1 = new Card() { NumberCard = NumberCard, CardExpDate = null, Balance = 10, IDCardType = 3, IDCardIssuer=null, IDHolder = FindClient.ClientID };

                                db.Card.Add(card1);
                            }
                            else
                            {
                                BonusCard.Balance = BonusCard.Balance + (payment.PriceRefueling*3/100);

                            }


                        }



                        // The second save stores the car link and the bonus card change, after the
                        // first save has already been committed.
                        db.SaveChanges();
                        HttpListenerResponse response = context.Response;
                        var buffer = Encoding.UTF8.GetBytes($"Оплата прошла успешно");

                        response.ContentLength64 = buffer.Length;
                        var toSend = response.OutputStream;
                        toSend.Write(buffer, 0, buffer.Length);
                        toSend.Close();
                        Console.WriteLine("Оплата прошла успешно");
                    }
                    }
                    catch (Exception)
                    {
                        // Drops everything the shared context tracks, so a failed request's
                        // pending changes are not saved by a later request. It then answers 500
                        // with an empty body.
                        db.ChangeTracker.Clear();
                        context.Response.StatusCode = 500;
                        context.Response.Close();
                    }

            }





        }




    }
}
