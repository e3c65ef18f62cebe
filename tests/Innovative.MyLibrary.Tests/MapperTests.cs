/*
 * Checks the AutoMapper configuration that the app registers through MapperConfig.RegisterMaps,
 * both as a whole and through single conversions. Two tests walk every type map: one demands that
 * only the listed destination members lack a source, and the other runs each map on a fresh source
 * object. The remaining tests map hand-built or JSON-read API models and assert the fields the
 * maps derive: hold dates, vendor and link fields from the mapping context, cleaned text, parsed
 * requestability, link notes and JSON names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AutoMapper;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using Innovative.MyLibrary.Services.Mapper;
using Innovative.MyLibrary.Services.Mapper.Profiles;
using Newtonsoft.Json;
using Xunit;

namespace Innovative.MyLibrary.Tests
{
    /// <summary>
    /// The mapping configuration as the app builds it (MapperConfig.RegisterMaps).
    /// </summary>
    public class MapperTests
    {
        /// <summary>
        /// Shared by all tests, so GetAllTypeMaps walks the same maps that each instance's mapper
        /// uses.
        /// </summary>
        static readonly MapperConfiguration Config = new MapperConfiguration(MapperConfig.RegisterMaps);
        readonly IMapper _mapper = Config.CreateMapper();

        /// <summary>
        /// The destination members each map leaves alone: the services fill them after mapping, or a
        /// physical or pending hold keeps their defaults. Every other member must find its source.
        /// </summary>
        static readonly Dictionary<string, string[]> LeftToTheServices = new Dictionary<string, string[]>
        {
            ["KeywordSearchRecord"] = new[] { "IsCheckedOut", "IsOnHold" },
            ["BibliographicRecordApiModel"] = new[] { "IsCheckedOut", "IsOnHold" },
            ["NotificationApiModel"] = new[] { "Action", "IsNewOne", "Type" },
            ["HoldApiModel"] = new[] { "DeleteHref", "DeleteMethod", "IsEBook", "IsEphemeral", "VendorItemId", "VendorName" },
            ["CheckoutApiModel"] = new[] { "IsEBook", "VendorItemId", "VendorName" },
            ["EphemeralHold"] = new[] { "ActivationDate", "CanCancel", "CanChangePickupLocation", "CanSuspendReactivate", "DeleteHref", "DeleteMethod",
                "Frozen", "Id", "IsEBook", "MaterialTypeCode", "Modifiable", "ParentRecord", "ParentRecordType", "Position", "Priority",
                "PriorityQueueLength", "RecordType" },
            ["EtitleHoldDetailApiModel"] = new[] { "ActivationDate", "CanChangePickupLocation", "CanSuspendReactivate", "Frozen", "IsEphemeral",
                "PickupLocation", "Priority", "PriorityQueueLength", "Status" },
        };

        [Fact]
        public void Configuration_MapsEveryMemberButThoseLeftToTheServices()
        {
            foreach (var map in Config.GetAllTypeMaps())
            {
                // The table is keyed by the source type's short name. A map with no entry gets
                // null here, so it must have no unmapped members at all.
                LeftToTheServices.TryGetValue(map.SourceType.Name, out var expected);
                // The names are sorted ordinally so that the result does not depend on the order
                // the map reports them in. The HoldApiModel map, for example, must leave exactly
                // its six listed names.
                Assert.Equal(expected ?? new string[0], map.GetUnmappedPropertyNames().OrderBy(n => n, StringComparer.Ordinal).ToArray());
            }
        }

        [Fact]
        public void Configuration_RunsEveryMapOnAnEmptySource()
        {
            // Activator.CreateInstance needs a public parameterless constructor, so maps from
            // source types without one are skipped.
            foreach (var map in Config.GetAllTypeMaps().Where(m => m.SourceType.GetConstructor(Type.EmptyTypes) != null))
            {
                // The vendor item goes into the context for every map, because the e-title maps
                // read it. The run shows that each map copes with all-default source members, such
                // as null strings and lists, and returns the declared destination type.
                var result = _mapper.Map(Activator.CreateInstance(map.SourceType), map.SourceType, map.DestinationType,
                    o => o.Items[ApiToServiceProfile.VendorContextKey] = "OVERDRIVE");
                Assert.IsType(map.DestinationType, result);
            }
        }

        [Fact]
        public void HoldDates_ComeFromPlacedDateOrCreatedDate()
        {
            // A hold from the API keeps its PlacedDate text unchanged as HoldDate.
            Assert.Equal("2025-01-31", _mapper.Map<Hold>(new HoldApiModel { PlacedDate = "2025-01-31" }).HoldDate);

            var etitle = new EtitleHoldDetailApiModel
            {
                PlacedDate = new DateTime(2025, 3, 4, 15, 30, 0),
                DeleteAction = new ActionLinkApiModel { Href = "etitles/holds/OVERDRIVE/x1", Method = "DELETE" },
                VendorItemId = "x1"
            };
            // The vendor in the delete link's path differs from the context vendor, and VendorName
            // takes the context one.
            var hold = _mapper.Map<EtitleHoldDetailApiModel, Hold>(etitle, o => o.Items[ApiToServiceProfile.VendorContextKey] = "_3M");
            // A DateTime PlacedDate is written as year-month-day, so the time of day is dropped.
            Assert.Equal("2025-03-04", hold.HoldDate);
            // The delete link's Href and Method are copied as they are, and Record is empty text
            // for an e-title hold.
            Assert.Equal(("etitles/holds/OVERDRIVE/x1", "DELETE", "_3M", ""), (hold.DeleteHref, hold.DeleteMethod, hold.VendorName, hold.Record));
            // An e-title hold counts as an e-book, can be cancelled and modified, and is not
            // pending.
            Assert.True(hold.IsEBook && hold.CanCancel && hold.Modifiable && !hold.IsEphemeral);

            var created = new DateTime(2025, 5, 6, 7, 8, 9);
            // A pending hold takes HoldDate from CreatedDate's default ToString, which follows the
            // culture, unlike the fixed pattern above. RecordNumber becomes Record, the location
            // fills both the pickup code and name, and the status gets a fixed code.
            var pending = _mapper.Map<Hold>(new EphemeralHold { RecordNumber = "1001", CreatedDate = created, Location = new Location { Code = "m", Name = "Main" } });
            Assert.Equal((created.ToString(), "1001", "m", "Main", "y"), (pending.HoldDate, pending.Record, pending.PickupLocation.Code, pending.PickupLocation.Name, pending.Status.Code));
            Assert.True(pending.IsEphemeral);
            // VendorItemId is empty text, not null, for a pending hold.
            Assert.Equal(string.Empty, pending.VendorItemId);
        }

        [Fact]
        public void EtitleCheckouts_CanBeReturnedOnlyWithAReturnLink()
        {
            // Maps an e-title checkout with id 5 whose return link has the given Href, or no link
            // at all when the Href is null.
            Checkout Map(string href) => _mapper.Map<EtitleCheckoutDetailApiModel, Checkout>(
                new EtitleCheckoutDetailApiModel { Id = 5, DeleteAction = href == null ? null : new ActionLinkApiModel { Href = href } },
                o => o.Items[ApiToServiceProfile.VendorContextKey] = "OVERDRIVE");

            var checkout = Map("etitles/checkouts/OVERDRIVE/x1");
            // The Href decides CanBeReturned: the checkout path gives true, while an Href of none
            // and a missing link both give false.
            Assert.True(checkout.CanBeReturned && checkout.IsEBook);
            // MaterialTypeCode is empty text, not null, and VendorName again comes from the
            // context item.
            Assert.Equal(("OVERDRIVE", 5, ""), (checkout.VendorName, checkout.Id, checkout.MaterialTypeCode));
            Assert.False(Map("none").CanBeReturned);
            Assert.False(Map(null).CanBeReturned);
        }

        [Fact]
        public void TextFromTheServer_TurnsTheWordNullIntoEmptyText()
        {
            // Author and PubInfo hold the word null in two casings and both become empty text,
            // while real values pass through unchanged.
            var record = _mapper.Map<BibliographicRecord>(new BibliographicRecordApiModel
            {
                Title = "Dune", Author = "NULL", PubInfo = "null", PubYear = "1965", RequestabilityType = "RequestCopies"
            });
            Assert.Equal(("Dune", "", "", "1965"), (record.Title, record.Author, record.PubInfo, record.PubYear));
            // For this source, the requestability text is parsed to the enum member with the same
            // name.
            Assert.Equal(RequestabilityTypes.RequestCopies, record.RequestabilityType);

            // The detail map cleans Title and Description the same way, ignoring how the word null
            // is cased.
            var detail = _mapper.Map<BibliographicDetail>(new BibliographicDetailApiModel { Title = "null", Description = "Null", Edition = "2nd", Author = "A" });
            Assert.Equal(("", "", "2nd", "A"), (detail.Title, detail.Description, detail.Edition, detail.Author));
        }

        [Theory]
        [InlineData("etitle", RequestabilityTypes.Etitle)]
        [InlineData("elink", RequestabilityTypes.Elink)]
        [InlineData("physical", RequestabilityTypes.Physical)]
        [InlineData("Physical", RequestabilityTypes.None)]
        [InlineData(null, RequestabilityTypes.None)]
        public void Requestability_OfDetailsAndKeywordRecords_KnowsThreeLowerCaseNames(string text, RequestabilityTypes type)
        {
            // The names must be lower case: a capitalised name and null both give None, for detail
            // and keyword-search sources alike.
            Assert.Equal(type, _mapper.Map<BibliographicDetail>(new BibliographicDetailApiModel { RequestabilityType = text }).RequestabilityType);
            Assert.Equal(type, _mapper.Map<BibliographicRecord>(new KeywordSearchRecord { RequestabilityType = text }).RequestabilityType);
        }

        [Fact]
        public void ExternalLinks_LoseTheirImagesAndAreNeverNull()
        {
            var detail = _mapper.Map<BibliographicDetail>(new BibliographicDetailApiModel
            {
                ExternalLinkList = new List<ExternalLinkListApiModel>
                {
                    new ExternalLinkListApiModel { PublicNote = "<img src=\"cover.png\" alt=\"\">Read online", Uri = "http://127.0.0.1/read" },
                    new ExternalLinkListApiModel { PublicNote = null, Uri = "http://127.0.0.1/other" }
                }
            });
            // The img tag is stripped from the note and the text after it is kept; a null note
            // stays null rather than becoming empty.
            Assert.Equal(new[] { "Read online", null }, detail.ExternalLinkList.Select(l => l.PublicNote));
            Assert.Equal("http://127.0.0.1/read", detail.ExternalLinkList[0].Uri);
            // A detail with no link list still maps to an empty list, so callers can enumerate it
            // without a null check.
            Assert.Empty(_mapper.Map<BibliographicDetail>(new BibliographicDetailApiModel()).ExternalLinkList);
        }

        [Fact]
        public void LibrariesAndMaterialTypes_MapTheirNestedListsAndNames()
        {
            // The JSON is read through Json.NET, which turns the enum names in text into values.
            // The map then carries over the id, the site category and the nested link and
            // social-media lists.
            var library = _mapper.Map<Library>(JsonConvert.DeserializeObject<LibraryApiModel>(
                "{\"Id\":3,\"SiteCategory\":\"Polaris\",\"Links\":[{\"LinkCategory\":\"Events\",\"Url\":\"u\"}],\"SocialMediaLinks\":[{\"SocialMediaCategory\":\"Facebook\",\"Url\":\"f\"}]}"));
            Assert.Equal((3, SiteCategory.Polaris, "Events", SocialMediaCategory.Facebook), (library.Id, library.SiteCategory, library.Links[0].LinkCategory, library.SocialMediaLinks[0].SocialMediaCategory));

            // Mapping the array to a list maps each element in turn. Name lands in
            // SecondaryMaterialTypeCategory, while the category and code keep their own names.
            var type = _mapper.Map<List<MaterialTypeMapApiModel>>(new[] { new MaterialTypeApiModel { Name = "Large Print", MaterialTypeCategory = "Book", Code = "q" } }).Single();
            Assert.Equal(("Large Print", "Book", "q"), (type.SecondaryMaterialTypeCategory, type.MaterialTypeCategory, type.Code));
        }

        [Fact]
        public void Tokens_AndHoldFreezes_UseTheWebApisJsonNames()
        {
            // The access-token model reads the snake_case names of the token response, and the map
            // copies the access token, the expiry seconds and the refresh token.
            var token = _mapper.Map<Token>(JsonConvert.DeserializeObject<AccessTokenApiModel>(
                "{\"access_token\":\"a1\",\"token_type\":\"bearer\",\"expires_in\":600,\"refresh_token\":\"r1\"}"));
            Assert.Equal(("a1", 600, "r1"), (token.AccessToken, token.ExpiresIn, token.RefreshToken));

            // FreezeModel serializes with lower camel-case names and writes the activation date as
            // year-month-day; with no date set, it writes null.
            Assert.Equal("{\"freeze\":true,\"activationDate\":\"2025-06-01\"}",
                JsonConvert.SerializeObject(new FreezeModel { Freeze = true, ActivationDate = new DateTime(2025, 6, 1) }));
            Assert.Equal("{\"freeze\":false,\"activationDate\":null}", JsonConvert.SerializeObject(new FreezeModel()));
        }
    }
}
