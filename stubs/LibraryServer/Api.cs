// Stands in for the catalogue web API's calls (api/v1/...): libraries, catalogue search and records, a patron's
// account (profile, checkouts and renewals, holds, fines) and e-titles, doing the real work on the in-memory Store.
// Bodies and statuses follow what the app's HTTP repositories read; errors are {"Errors":[{"Code","Message"}]}.
using System.Globalization;
using System.Text.Json;

namespace LibraryServer
{
    internal static class Api
    {
        private const int ETitleLoanDays = 14;
        private const int RenewalDays = 21;

        /// <summary>The override token a fee-charging renewal answers with; the app reads it as a message key.</summary>
        internal const string RenewalFeeToken = "52";

        private static readonly Dictionary<string, string> StatusNames = new Dictionary<string, string>
        {
            ["0"] = "On hold", ["b"] = "Ready for pickup", ["t"] = "In transit"
        };

        /// <summary>The confirmation of a fee: the override token of the 206 answer sent back with override set.</summary>
        private class Confirmation
        {
            public bool Override { get; set; }
            public string OverrideToken { get; set; }
        }

        private class HoldRequest : Confirmation
        {
            public string BibNumber { get; set; }
            public string PickupLocCode { get; set; }
        }

        private class HoldChange
        {
            public bool? Freeze { get; set; }
            public string ActivationDate { get; set; }
            public string PickupLocation { get; set; }
        }

        private class ProfileChange
        {
            public string Email { get; set; }
            public string OldPin { get; set; }
            public string NewPin { get; set; }
        }

        private class ETitleRequest
        {
            public string Vendor { get; set; }
            public string VendorItemId { get; set; }
        }

        private class SearchRequest
        {
            public int Limit { get; set; }
            public int Offset { get; set; }
            public string Text { get; set; }
            public string Mattype { get; set; }
        }

        private static readonly JsonSerializerOptions ReadOptions = new JsonSerializerOptions { PropertyNameCaseInsensitive = true };

        /// <summary>The JSON body as T, or a new T when the body is empty or not JSON (the first renewal sends none).</summary>
        private static async Task<T> Body<T>(HttpContext context) where T : new()
        {
            var text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? new T() : JsonSerializer.Deserialize<T>(text, ReadOptions) ?? new T();
            }
            catch (JsonException)
            {
                return new T();
            }
        }

        private static Patron Caller(HttpContext context, Store store) =>
            store.Patron(((Session)context.Items["session"]).Card);

        private static Site CallerSite(HttpContext context, Store store) =>
            store.Libraries.Find(l => l.Id == (int)context.Items["site"]);

        private static IResult NoSite() => Server.Errors(404, "site_id_not_found", "No library has this Site-ID.");

        private static string Money(decimal amount) => "$" + amount.ToString("0.00", CultureInfo.InvariantCulture);

        /// <summary>Digits of an ISBN-13, an ISBN-10 turned into its ISBN-13, or null when the check digit is wrong.</summary>
        internal static string NormalizeIsbn(string isbn)
        {
            var s = (isbn ?? "").Replace("-", "").Replace(" ", "").ToUpperInvariant();
            if (s.Length == 10 && s.Take(9).All(char.IsDigit) && (char.IsDigit(s[9]) || s[9] == 'X'))
            {
                var sum = s.Select((c, i) => (c == 'X' ? 10 : c - '0') * (10 - i)).Sum();
                s = sum % 11 == 0 ? "978" + s.Substring(0, 9) : null;
                s = s == null ? null : s + (10 - s.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10) % 10;
            }
            return s != null && s.Length == 13 && s.All(char.IsDigit)
                && s.Select((c, i) => (c - '0') * (i % 2 == 0 ? 1 : 3)).Sum() % 10 == 0 ? s : null;
        }

        public static void Map(WebApplication app, Server server)
        {
            var api = app.MapGroup("/api/v1").AddEndpointFilter(async (filter, next) =>
                server.Authorize(filter.HttpContext, false) ?? await next(filter));
            var patron = app.MapGroup("/api/v1").AddEndpointFilter(async (filter, next) =>
                server.Authorize(filter.HttpContext, true) ?? await next(filter));
            Store Data() => server.Store;
            string Base() => server.BaseUrl;

            object ETitleJson(Bib b)
            {
                if (b.EBib == null)
                {
                    return null;
                }
                var available = Data().Available(b);
                var action = new { Href = Base() + "api/v1/etitles/" + (available ? "checkouts" : "holds"), Method = "POST" };
                return new
                {
                    b.EBib.VendorId,
                    b.EBib.VendorResourceId,
                    HoldAction = available ? null : action,
                    CheckoutAction = available ? action : null,
                    SampleLink = Base() + "pages/sample-" + b.RecordNumber
                };
            }

            // A catalogue record as the keyword search and the ISBN search list it.
            object BibJson(Bib b, bool enumNames) => new
            {
                b.RecordNumber, b.Title, b.Author, b.Isbn, b.PubInfo, b.PubYear,
                b.MaterialTypeCode, b.MaterialSubCategory, b.MaterialCategory,
                EBib = ETitleJson(b),
                Requestable = b.EBib == null && b.Copies.Count > 0,
                Available = Data().Available(b),
                RequestabilityType = b.EBib == null ? (enumNames ? "Physical" : "physical") : (enumNames ? "Etitle" : "etitle")
            };

            object HoldJson(Hold h)
            {
                var b = Data().Bib(h.Record);
                var queue = Data().Holds.Where(x => x.Record == h.Record).OrderBy(x => x.Id).ToList();
                var position = queue.IndexOf(h) + 1;
                var ready = h.Status == "b";
                var record = h.Record.ToString();
                return new
                {
                    h.Id, b.Title, b.Author, b.Isbn,
                    Record = record, RecordType = "b", ParentRecord = record, ParentRecordType = "b", b.MaterialTypeCode,
                    Status = new { Name = StatusNames.GetValueOrDefault(h.Status, h.Status), Code = h.Status },
                    PickupLocation = Data().PickupLocation(h.PickupLocation),
                    h.Frozen,
                    ActivationDate = h.ActivationDate?.ToString("yyyy-MM-dd"),
                    PlacedDate = h.PlacedDate.ToString("yyyy-MM-dd"),
                    Priority = position, PriorityQueueLength = queue.Count, Position = position,
                    CanCancel = true, CanSuspendReactivate = !ready, CanChangePickupLocation = !ready, Modifiable = !ready
                };
            }

            // ---- libraries, versions, sign-in methods, notifications (guest tokens welcome) ----

            // An app older than the data's minimum app version (or one that sends none) must be updated: 426.
            api.MapGet("versions", (HttpContext c) =>
            {
                lock (Data())
                {
                    return Version.TryParse(c.Request.Headers["X-iii-clientversion"], out var sent) && sent >= Data().MinimumAppVersion
                        ? Results.Json(new { Errors = new object[0], UpdateRequired = false })
                        : Server.Errors(426, "update_required", "This version of the app is no longer supported.");
                }
            });

            api.MapGet("libraries", () =>
            {
                lock (Data())
                {
                    return Results.Json(Data().Libraries.Cast<LibraryInfo>().ToList());
                }
            });

            api.MapGet("libraries/{id:int}", (int id) =>
            {
                lock (Data())
                {
                    var library = Data().Libraries.Find(l => l.Id == id);
                    // Serialized as LibraryDetails: the server-side lists of Site stay out.
                    return library == null ? NoSite() : Results.Content(JsonSerializer.Serialize<LibraryDetails>(library), "application/json");
                }
            });

            api.MapGet("authmethods", (HttpContext c) =>
            {
                lock (Data())
                {
                    var site = CallerSite(c, Data());
                    return site == null ? NoSite() : Results.Json(new { AuthMethods = site.AuthMethods });
                }
            });

            api.MapGet("features", (HttpContext c) =>
            {
                lock (Data())
                {
                    var site = CallerSite(c, Data());
                    return site == null ? NoSite() : Results.Json(site.Features);
                }
            });

            api.MapGet("materialtypes", (HttpContext c) =>
            {
                lock (Data())
                {
                    var site = CallerSite(c, Data());
                    return site == null ? NoSite() : Results.Json(site.MaterialTypeMap.Select(m =>
                        new { Name = m.SecondaryMaterialTypeCategory, m.MaterialTypeCategory, m.Code }));
                }
            });

            api.MapGet("holdlocations", (HttpContext c) =>
            {
                lock (Data())
                {
                    var site = CallerSite(c, Data());
                    return site == null ? NoSite() : Results.Json(site.PickupLocations);
                }
            });

            api.MapGet("notifications", () =>
            {
                lock (Data())
                {
                    return Results.Json(Data().Notifications.Select(n => new
                    {
                        n.MessageCode, n.MessageText,
                        MaintStartDate = Data().Started.AddHours(n.StartInHours),
                        MaintStopDate = Data().Started.AddHours(n.StopInHours)
                    }));
                }
            });

            // ---- catalogue ----

            api.MapPost("search", async (HttpContext c) =>
            {
                var request = await Body<SearchRequest>(c);
                if (string.IsNullOrWhiteSpace(request.Text))
                {
                    return Server.Errors(400, "validation_error", "Enter a word to search for.");
                }
                var words = request.Text.ToLowerInvariant().Split(' ', StringSplitOptions.RemoveEmptyEntries);
                lock (Data())
                {
                    var found = Data().Titles.Where(b =>
                        (string.IsNullOrEmpty(request.Mattype) || b.MaterialTypeCode == request.Mattype) &&
                        words.All(($"{b.Title} {b.Author} {b.Isbn} {b.Series}").ToLowerInvariant().Contains)).ToList();
                    return Results.Json(new
                    {
                        Results = found.Skip(Math.Max(request.Offset, 0)).Take(request.Limit > 0 ? request.Limit : 25)
                            .Select(b => BibJson(b, false)).ToList(),
                        TotalCount = found.Count
                    });
                }
            });

            api.MapGet("bibs", (string isbn) =>
            {
                var normalized = NormalizeIsbn(isbn);
                if (normalized == null)
                {
                    return Server.Errors(400, "invalid_isbn", "This is not a valid ISBN.");
                }
                lock (Data())
                {
                    var found = Data().Titles.Where(b => b.Isbn == normalized).ToList();
                    return Results.Json(new
                    {
                        found.FirstOrDefault()?.Author,
                        found.FirstOrDefault()?.Title,
                        RequestIsbn = isbn,
                        BibList = found.Select(b => BibJson(b, true)).ToList()
                    });
                }
            });

            api.MapGet("bibs/{record:int}", (int record) =>
            {
                lock (Data())
                {
                    var b = Data().Bib(record);
                    if (b == null)
                    {
                        return Server.Errors(404, "invalid_bib_rec_number", "There is no record with this number.");
                    }
                    var links = b.EBib == null
                        ? new object[0]
                        : new object[] { new { PublicNote = $"Read it online <img src=\"{Base()}images/vendor.png\">", Uri = Base() + "pages/etitle-" + record } };
                    return Results.Json(new
                    {
                        b.Author, b.Title, b.Description, b.Edition, b.Isbn, b.Series,
                        HoldsCount = b.EBib == null ? Data().Holds.Count(h => h.Record == record) : Data().ETitleHolds.Count(h => h.Record == record),
                        ItemCount = b.EBib == null ? b.Copies.Count : b.EBib.Licenses,
                        Available = Data().Available(b),
                        Requestable = b.EBib == null && b.Copies.Count > 0,
                        RequestabilityType = b.EBib == null ? "physical" : "etitle",
                        ExternalLinkList = links
                    });
                }
            });

            // Copies from start (0-based) on, count of them; the first copies stand for the ones on loan.
            api.MapGet("bibs/{record:int}/items", (int record, int start, int count) =>
            {
                lock (Data())
                {
                    var b = Data().Bib(record);
                    if (b == null || start < 0 || count < 1 || (start > 0 && start >= b.Copies.Count))
                    {
                        return Server.Errors(400, "no_items_returned_from_site_agent", "No copies in this range.");
                    }
                    var loans = Data().Checkouts.Where(l => l.Record == record).OrderBy(l => l.DueDate).ToList();
                    return Results.Json(b.Copies.Select((code, i) => new
                    {
                        b.CallNumber,
                        LocationCode = code,
                        LocationDesc = Data().PickupLocation(code)?.Name,
                        Status = i < loans.Count
                            ? new { Code = "c", Display = "Checked out", DueDate = (DateTime?)loans[i].DueDate }
                            : new { Code = "-", Display = "Available", DueDate = (DateTime?)null }
                    }).Skip(start).Take(count).ToList());
                }
            });

            // ---- the patron's account ----

            patron.MapGet("patron/profile", (HttpContext c) =>
            {
                lock (Data())
                {
                    var p = Caller(c, Data());
                    return Results.Json(new
                    {
                        p.Id, PatronId = p.CardNumber, p.Name, p.Email, Secured = p.Secured ? "true" : "false", p.ExpirationDate, p.BlockInfo
                    });
                }
            });

            patron.MapPut("patron/profile", async (HttpContext c) =>
            {
                var change = await Body<ProfileChange>(c);
                lock (Data())
                {
                    var p = Caller(c, Data());
                    if (change.OldPin != null || change.NewPin != null)
                    {
                        if (change.OldPin != p.Pin)
                        {
                            return Server.Errors(404, null, "The current PIN is not correct.");
                        }
                        if (change.NewPin == null || change.NewPin.Length < 4 || !change.NewPin.All(char.IsDigit))
                        {
                            return Server.Errors(400, "validation_error", "The new PIN must be at least 4 digits.");
                        }
                        p.Pin = change.NewPin;
                        return Results.NoContent();
                    }
                    if (change.Email == null || !change.Email.Contains('@'))
                    {
                        return Server.Errors(400, "invalid_email", "This is not a valid e-mail address.");
                    }
                    p.Email = change.Email;
                    return Results.NoContent();
                }
            });

            patron.MapGet("patron/checkouts", (HttpContext c) =>
            {
                lock (Data())
                {
                    var card = Caller(c, Data()).CardNumber;
                    return Results.Json(Data().Checkouts.Where(l => l.Card == card).Select(l =>
                    {
                        var b = Data().Bib(l.Record);
                        var record = l.Record.ToString();
                        return new
                        {
                            l.Id, b.Title, b.Author, b.Isbn, l.DueDate,
                            Record = record, RecordType = "b", ParentRecord = record, ParentRecordType = "b",
                            b.MaterialTypeCode, CanBeReturned = false
                        };
                    }).ToList());
                }
            });

            // Renews: moves the due date, refuses at the renewal limit, and asks (206) to confirm a fee first.
            patron.MapPost("patron/checkouts/{id:int}", async (HttpContext c, int id) =>
            {
                var confirm = await Body<Confirmation>(c);
                lock (Data())
                {
                    var card = Caller(c, Data()).CardNumber;
                    var loan = Data().Checkouts.Find(l => l.Id == id && l.Card == card);
                    if (loan == null)
                    {
                        return Server.Errors(404, "unable_to_renew_checkout", "You have no checkout with this id.");
                    }
                    if (loan.Renewals >= loan.MaxRenewals)
                    {
                        return Server.Errors(400, "max_renewals_reached", "This item has been renewed as often as allowed.");
                    }
                    var feeConfirmed = confirm.Override && confirm.OverrideToken == RenewalFeeToken;
                    if (loan.RenewalFee > 0 && !feeConfirmed)
                    {
                        return Results.Json(new
                        {
                            Success = false, FeeCharged = true, OverrideToken = RenewalFeeToken,
                            Prompts = new[]
                            {
                                new { Code = RenewalFeeToken, Message = $"Renewing this item costs {Money(loan.RenewalFee)}.", Cause = $"The library charges {Money(loan.RenewalFee)} for renewals" }
                            }
                        }, statusCode: 206);
                    }
                    loan.DueDate = (loan.DueDate > DateTime.Today ? loan.DueDate : DateTime.Today).AddDays(RenewalDays);
                    loan.Renewals++;
                    if (loan.RenewalFee > 0)
                    {
                        Data().Fines.Add(new Fine { Card = card, Record = loan.Record, Description = "Renewal", ChargeTypeDisplay = "Renewal fee", TotalAmount = loan.RenewalFee });
                    }
                    return Results.Json(new { Success = true, FeeCharged = loan.RenewalFee > 0, OverrideToken = (string)null, Prompts = new object[0], loan.DueDate });
                }
            });

            patron.MapGet("patron/holds", (HttpContext c) =>
            {
                lock (Data())
                {
                    var card = Caller(c, Data()).CardNumber;
                    return Results.Json(Data().Holds.Where(h => h.Card == card).Select(HoldJson).ToList());
                }
            });

            // Places a hold; a title with a hold fee first answers 206 with a prompt and a token to send back.
            patron.MapPost("patron/holds", async (HttpContext c) =>
            {
                var request = await Body<HoldRequest>(c);
                lock (Data())
                {
                    var p = Caller(c, Data());
                    var b = int.TryParse(request.BibNumber, out var record) ? Data().Bib(record) : null;
                    if (b == null)
                    {
                        return Server.Errors(400, "invalid_bib_rec_number", "There is no record with this number.");
                    }
                    if (b.EBib != null || b.Copies.Count == 0)
                    {
                        return Server.Errors(400, "no_items_requestable_request_denied", "This title cannot be requested.");
                    }
                    if (!Data().Libraries.Find(l => l.Id == p.Library).PickupLocations.Any(l => l.Code == request.PickupLocCode))
                    {
                        return Server.Errors(400, "unable_to_place_hold", "Choose a pickup location of your library.");
                    }
                    if (Data().Holds.Any(h => h.Card == p.CardNumber && h.Record == record) || Data().Checkouts.Any(l => l.Card == p.CardNumber && l.Record == record))
                    {
                        return Server.Errors(400, "request_denied_because_hold_or_checkedout_to_you", "You already have this title on hold or checked out.");
                    }
                    var feeConfirmed = request.Override && request.OverrideToken != null &&
                        Data().HoldFeeTokens.TryGetValue(request.OverrideToken, out var granted) && granted == (p.CardNumber, record);
                    if (b.HoldFee > 0 && !feeConfirmed)
                    {
                        var token = Guid.NewGuid().ToString("N");
                        Data().HoldFeeTokens[token] = (p.CardNumber, record);
                        return Results.Json(new
                        {
                            Success = false, FeeCharged = true, OverrideToken = token,
                            Prompts = new[]
                            {
                                new { Code = "hold_fee", Message = $"A hold on this title costs {Money(b.HoldFee)}.", Cause = $"The library charges {Money(b.HoldFee)} for hold requests on this title." }
                            }
                        }, statusCode: 206);
                    }
                    if (b.HoldFee > 0)
                    {
                        Data().HoldFeeTokens.Remove(request.OverrideToken);
                        Data().Fines.Add(new Fine { Card = p.CardNumber, Record = record, Description = "Hold request", ChargeTypeDisplay = "Hold fee", TotalAmount = b.HoldFee });
                    }
                    Data().Holds.Add(new Hold { Id = Data().NextId(), Card = p.CardNumber, Record = record, PickupLocation = request.PickupLocCode, PlacedDate = DateTime.Today });
                    return Results.Json(new { Success = true, FeeCharged = b.HoldFee > 0, OverrideToken = (string)null, Prompts = new object[0] });
                }
            });

            // Freezes (until an activation date) or reactivates a hold, or changes its pickup location.
            patron.MapPut("patron/holds/{id:int}", async (HttpContext c, int id) =>
            {
                var change = await Body<HoldChange>(c);
                lock (Data())
                {
                    var p = Caller(c, Data());
                    var hold = Data().Holds.Find(h => h.Id == id && h.Card == p.CardNumber);
                    if (hold == null)
                    {
                        return Server.Errors(404, "unable_to_modify_hold", "You have no hold with this id.");
                    }
                    if (hold.Status == "b")
                    {
                        return Server.Errors(400, "unable_to_modify_hold", "This hold is ready for pickup.");
                    }
                    if (change.PickupLocation != null)
                    {
                        if (!Data().Libraries.Find(l => l.Id == p.Library).PickupLocations.Any(l => l.Code == change.PickupLocation))
                        {
                            return Server.Errors(400, "unable_to_modify_hold", "Choose a pickup location of your library.");
                        }
                        hold.PickupLocation = change.PickupLocation;
                    }
                    if (change.Freeze.HasValue)
                    {
                        hold.Frozen = change.Freeze.Value;
                        hold.ActivationDate = hold.Frozen && DateTime.TryParse(change.ActivationDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out var date)
                            ? date.Date
                            : null;
                    }
                    return Results.NoContent();
                }
            });

            patron.MapDelete("patron/holds/{id:int}", (HttpContext c, int id) =>
            {
                lock (Data())
                {
                    var card = Caller(c, Data()).CardNumber;
                    return Data().Holds.RemoveAll(h => h.Id == id && h.Card == card) > 0
                        ? Results.NoContent()
                        : Server.Errors(404, "unable_to_delete_hold", "You have no hold with this id.");
                }
            });

            patron.MapGet("patron/fines", (HttpContext c) =>
            {
                lock (Data())
                {
                    var card = Caller(c, Data()).CardNumber;
                    return Results.Json(Data().Fines.Where(f => f.Card == card).Select(f =>
                    {
                        var b = f.Record.HasValue ? Data().Bib(f.Record.Value) : null;
                        return new { b?.Title, b?.Author, b?.Isbn, f.Description, f.ChargeTypeDisplay, f.TotalAmount };
                    }).ToList());
                }
            });

            // ---- e-titles ----

            patron.MapGet("patron/etitles", (HttpContext c) =>
            {
                lock (Data())
                {
                    var card = Caller(c, Data()).CardNumber;
                    var vendors = Data().Titles.Where(b => b.EBib != null).Select(b => b.EBib.VendorId).Distinct();
                    return Results.Json(new
                    {
                        Evendors = vendors.Select(vendor => new
                        {
                            Vendor = vendor,
                            EtitleCheckouts = Data().ETitleCheckouts.Where(l => l.Card == card && Data().Bib(l.Record).EBib.VendorId == vendor).Select(l =>
                            {
                                var b = Data().Bib(l.Record);
                                return new
                                {
                                    l.Id, b.Title, b.Author, b.Isbn, l.DueDate, VendorItemId = b.EBib.VendorResourceId,
                                    DeleteAction = new { Href = $"{Base()}api/v1/etitles/checkouts/{vendor}/{b.EBib.VendorResourceId}", Method = "DELETE" }
                                };
                            }).ToList(),
                            EtitleHolds = Data().ETitleHolds.Where(h => h.Card == card && Data().Bib(h.Record).EBib.VendorId == vendor).Select(h =>
                            {
                                var b = Data().Bib(h.Record);
                                return new
                                {
                                    h.Id, b.Title, b.Author, b.Isbn, h.PlacedDate, VendorItemId = b.EBib.VendorResourceId,
                                    Position = Data().ETitleHolds.Where(x => x.Record == h.Record).OrderBy(x => x.Id).ToList().IndexOf(h) + 1,
                                    DeleteAction = new { Href = $"{Base()}api/v1/etitles/holds/{vendor}/{b.EBib.VendorResourceId}", Method = "DELETE" }
                                };
                            }).ToList()
                        }).ToList()
                    });
                }
            });

            // Borrows (checkouts) or reserves (holds) an e-title; the vendor's answer is 200 with Success either way.
            foreach (var kind in new[] { "checkouts", "holds" })
            {
                patron.MapPost("etitles/" + kind, async (HttpContext c) =>
                {
                    var request = await Body<ETitleRequest>(c);
                    lock (Data())
                    {
                        var card = Caller(c, Data()).CardNumber;
                        var b = Data().Titles.Find(t => t.EBib != null && t.EBib.VendorId == request.Vendor && t.EBib.VendorResourceId == request.VendorItemId);
                        if (b == null)
                        {
                            return Server.Errors(404, "not_found_by_evendor", "The vendor does not know this title.");
                        }
                        var refusal = Data().ETitleCheckouts.Any(l => l.Card == card && l.Record == b.RecordNumber) ? "You have this title checked out."
                            : kind == "holds" && Data().ETitleHolds.Any(h => h.Card == card && h.Record == b.RecordNumber) ? "You have this title on hold."
                            : kind == "checkouts" && !Data().Available(b) ? "No copy is free; place a hold instead."
                            : null;
                        if (refusal == null && kind == "checkouts")
                        {
                            Data().ETitleHolds.RemoveAll(h => h.Card == card && h.Record == b.RecordNumber);
                            Data().ETitleCheckouts.Add(new Loan { Id = Data().NextId(), Card = card, Record = b.RecordNumber, DueDate = DateTime.Today.AddDays(ETitleLoanDays) });
                        }
                        else if (refusal == null)
                        {
                            Data().ETitleHolds.Add(new Hold { Id = Data().NextId(), Card = card, Record = b.RecordNumber, PlacedDate = DateTime.Today });
                        }
                        return Results.Json(new
                        {
                            Date = DateTime.UtcNow, request.Vendor, HttpStatus = refusal == null ? 200 : 409, Success = refusal == null,
                            Timeout = false, ErrorMessage = refusal, ActionType = kind == "holds" ? "hold" : "checkout", Error = (string)null,
                            request.VendorItemId
                        });
                    }
                });

                // Returns an e-title early (checkouts) or cancels an e-title hold (holds).
                patron.MapDelete("etitles/" + kind + "/{vendor}/{vendorItemId}", (HttpContext c, string vendor, string vendorItemId) =>
                {
                    lock (Data())
                    {
                        var card = Caller(c, Data()).CardNumber;
                        bool Match(int record) => Data().Bib(record).EBib is EBook e && e.VendorId == vendor && e.VendorResourceId == vendorItemId;
                        var removed = kind == "checkouts"
                            ? Data().ETitleCheckouts.RemoveAll(l => l.Card == card && Match(l.Record))
                            : Data().ETitleHolds.RemoveAll(h => h.Card == card && Match(h.Record));
                        return removed > 0 ? Results.NoContent() : Server.Errors(404, "not_found", "You have no such e-title.");
                    }
                });
            }
        }
    }
}
