// Stands in for the data behind the catalogue web API (libraries, titles, patrons and their checkouts, holds,
// e-titles, fines, notifications, sign-in tokens): held in memory, seeded from data/seed.json. Dates in the seed are
// relative to the start (DueInDays, PlacedDaysAgo, ...) and "{server}" in its text becomes the server's base URL.
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace LibraryServer
{
    public class LibraryInfo
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Location { get; set; }
    }

    /// <summary>The library as GET libraries/{id} answers it.</summary>
    public class LibraryDetails : LibraryInfo
    {
        public string SiteCategory { get; set; }
        public string BookJacketUrl { get; set; }
        public string SiteUrl { get; set; }
        public string PatronSearchUrl { get; set; }
        public string LogoUrl { get; set; }
        public string LibraryEmail { get; set; }
        public string LibraryPhoneNumber { get; set; }
        public bool ShowScannableBarcode { get; set; }
        public bool CanEditPin { get; set; }
        public bool CanEditEmail { get; set; }
        public bool PatronCanFreezeHold { get; set; }
        public JsonArray Links { get; set; }
        public JsonArray SocialMediaLinks { get; set; }
        public List<MaterialType> MaterialTypeMap { get; set; }
    }

    public class Site : LibraryDetails
    {
        public JsonArray Features { get; set; }
        public JsonArray AuthMethods { get; set; }
        public List<Location> PickupLocations { get; set; }
    }

    public class MaterialType
    {
        public string MaterialTypeCategory { get; set; }
        public string SecondaryMaterialTypeCategory { get; set; }
        public string Code { get; set; }
    }

    public class Location
    {
        public string Code { get; set; }
        public string Name { get; set; }
    }

    public class Bib
    {
        public int RecordNumber { get; set; }
        public string Title { get; set; }
        public string Author { get; set; }
        public string Isbn { get; set; }
        public string PubInfo { get; set; }
        public string PubYear { get; set; }
        public string MaterialTypeCode { get; set; }
        public string MaterialSubCategory { get; set; }
        public string MaterialCategory { get; set; }
        public string Description { get; set; }
        public string Edition { get; set; }
        public string Series { get; set; }
        public string CallNumber { get; set; }
        public decimal HoldFee { get; set; }
        /// <summary>Location codes of the physical copies.</summary>
        public List<string> Copies { get; set; } = new List<string>();
        public EBook EBib { get; set; }
    }

    public class EBook
    {
        public string VendorId { get; set; }
        public string VendorResourceId { get; set; }
        public int Licenses { get; set; }
    }

    public class Patron
    {
        public string CardNumber { get; set; }
        public string Pin { get; set; }
        public int Library { get; set; }
        public string Id { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public string ExpirationDate { get; set; }
        public string BlockInfo { get; set; }
        /// <summary>A secured account is asked the PIN/password question after signing in.</summary>
        public bool Secured { get; set; }
    }

    /// <summary>A loan, physical (Checkouts) or e-title (ETitleCheckouts).</summary>
    public class Loan
    {
        public int Id { get; set; }
        public string Card { get; set; }
        public int Record { get; set; }
        public int DueInDays { get; set; }
        public DateTime DueDate { get; set; }
        public int Renewals { get; set; }
        public int MaxRenewals { get; set; }
        public decimal RenewalFee { get; set; }
    }

    /// <summary>A hold, physical (Holds) or e-title (ETitleHolds).</summary>
    public class Hold
    {
        public int Id { get; set; }
        public string Card { get; set; }
        public int Record { get; set; }
        public string PickupLocation { get; set; }
        public string Status { get; set; } = "0";
        public int PlacedDaysAgo { get; set; }
        public DateTime PlacedDate { get; set; }
        public bool Frozen { get; set; }
        public int? ActivationInDays { get; set; }
        public DateTime? ActivationDate { get; set; }
    }

    public class Fine
    {
        public string Card { get; set; }
        public int? Record { get; set; }
        public string Description { get; set; }
        public string ChargeTypeDisplay { get; set; }
        public decimal TotalAmount { get; set; }
    }

    public class Notification
    {
        public string MessageCode { get; set; }
        public string MessageText { get; set; }
        public double StartInHours { get; set; }
        public double StopInHours { get; set; }
    }

    /// <summary>An issued access token: Card is null for a guest.</summary>
    public class Session
    {
        public string Card { get; set; }
        public DateTime Expires { get; set; }
    }

    /// <summary>
    /// The live data. Lock the store (lock (store)) while reading it from another thread; the server does the same.
    /// </summary>
    public class Store
    {
        public int TokenLifetimeSeconds { get; set; } = 300;
        /// <summary>The oldest app version the server serves; an older one is told to update.</summary>
        public Version MinimumAppVersion { get; set; }
        public List<Site> Libraries { get; set; }
        public List<Bib> Titles { get; set; }
        public List<Patron> Patrons { get; set; }
        public List<Loan> Checkouts { get; set; }
        public List<Hold> Holds { get; set; }
        public List<Loan> ETitleCheckouts { get; set; }
        public List<Hold> ETitleHolds { get; set; }
        public List<Fine> Fines { get; set; }
        public List<Notification> Notifications { get; set; }

        public DateTime Started { get; } = DateTime.UtcNow;
        public Dictionary<string, Session> AccessTokens { get; } = new Dictionary<string, Session>();
        /// <summary>Refresh token → card number.</summary>
        public Dictionary<string, string> RefreshTokens { get; } = new Dictionary<string, string>();
        /// <summary>Override token of a hold fee prompt → (card, record).</summary>
        public Dictionary<string, (string Card, int Record)> HoldFeeTokens { get; } = new Dictionary<string, (string, int)>();

        private int _lastId;

        /// <summary>Reads the shipped seed and fills in the relative dates.</summary>
        public static Store Load(string baseUrl)
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("LibraryServer.seed.json");
            using var reader = new StreamReader(stream);
            var json = reader.ReadToEnd();

            var store = JsonSerializer.Deserialize<Store>(json.Replace("{server}", baseUrl));
            var today = DateTime.Today;
            foreach (var loan in store.Checkouts.Concat(store.ETitleCheckouts))
            {
                loan.DueDate = today.AddDays(loan.DueInDays);
            }
            foreach (var hold in store.Holds.Concat(store.ETitleHolds))
            {
                hold.PlacedDate = today.AddDays(-hold.PlacedDaysAgo);
                hold.ActivationDate = hold.ActivationInDays.HasValue ? today.AddDays(hold.ActivationInDays.Value) : null;
            }
            store._lastId = store.Checkouts.Concat(store.ETitleCheckouts).Select(l => l.Id)
                .Concat(store.Holds.Concat(store.ETitleHolds).Select(h => h.Id)).DefaultIfEmpty(0).Max();
            return store;
        }

        public int NextId() => ++_lastId;

        public Bib Bib(int record) => Titles.Find(t => t.RecordNumber == record);

        public Patron Patron(string card) => Patrons.Find(p => p.CardNumber == card);

        public Location PickupLocation(string code) =>
            Libraries.SelectMany(l => l.PickupLocations).FirstOrDefault(l => l.Code == code);

        /// <summary>True when a copy (physical) or a licence (e-title) is free.</summary>
        public bool Available(Bib bib) => bib.EBib == null
            ? bib.Copies.Count > Checkouts.Count(c => c.Record == bib.RecordNumber)
            : bib.EBib.Licenses > ETitleCheckouts.Count(c => c.Record == bib.RecordNumber);
    }
}
