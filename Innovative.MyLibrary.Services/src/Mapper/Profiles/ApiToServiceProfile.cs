/*
 * Converts API-layer models into service-layer domain models through an AutoMapper profile. Most
 * maps copy same-named members by convention. The bibliographic maps pass their text fields
 * through CorrectValueFromServer, and the detail map uses the two nested resolvers for the
 * requestability enum and the external links. The e-title checkout and hold maps fill the record
 * fields with empty strings, mark each item as an e-book, and read the vendor name from the
 * mapping context, so callers must supply that item when mapping those types.
 */
using AutoMapper;
using Innovative.MyLibrary.Domain.Extensions;
using Innovative.MyLibrary.Domain.Model.ApiModel;
using Innovative.MyLibrary.Domain.Model.Services;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Innovative.MyLibrary.Services.Mapper.Profiles
{
    public class ApiToServiceProfile : AutoMapper.Profile
    {
        /// <summary>
        /// Key of the entry in the mapping context's Items that the e-title maps read for
        /// VendorName; the lookup uses the dictionary indexer, so mapping those types without this
        /// item throws.
        /// </summary>
        public const string VendorContextKey = "Vendor";
        public ApiToServiceProfile()
        {
            // AutoMapper collects map definitions when the profile is constructed, so every map is
            // registered here through Init.
            Init();
        }
        private void Init()
        {
            CreateMap<FeatureApiModel, Feature>();
            CreateMap<ProfileModelApiModel, Domain.Model.Services.Profile>();
            // Only Name needs an explicit mapping, because it lands in
            // SecondaryMaterialTypeCategory; other members with matching names map by convention.
            CreateMap<MaterialTypeApiModel, MaterialTypeMapApiModel>().ForMember(dest => dest.SecondaryMaterialTypeCategory, option => option.MapFrom(source => source.Name));
            CreateMap<LocationApiModel, Location>();
            CreateMap<LibraryInfoApiModel, LibraryInfo>();
            CreateMap<SocialMediaLinkApiModel, SocialMediaLink>();
            CreateMap<LinkApiModel, Link>();
            CreateMap<LibraryApiModel, Library>();
            CreateMap<NotificationApiModel, Notification>();
            CreateMap<ItemCopyApiModel, ItemCopy>();
            CreateMap<ItemCopyStatusApiModel, ItemCopyStatus>();
            // The source calls it PlacedDate, so without this line HoldDate would stay unmapped.
            CreateMap<HoldApiModel, Hold>().ForMember(dest => dest.HoldDate, option =>
                option.MapFrom(source => source.PlacedDate));
            CreateMap<FineApiModel, Fine>();
            CreateMap<CheckoutApiModel, Checkout>();

            // Only the four listed text fields go through CorrectValueFromServer; the remaining
            // members are copied unchanged by convention.
            CreateMap<BibliographicRecordApiModel, BibliographicRecord>()
                .ForMember(d => d.Author, o => o.MapFrom(s => s.Author.CorrectValueFromServer()))
                .ForMember(d => d.PubInfo, o => o.MapFrom(s => s.PubInfo.CorrectValueFromServer()))
                .ForMember(d => d.PubYear, o => o.MapFrom(s => s.PubYear.CorrectValueFromServer()))
                .ForMember(d => d.Title, o => o.MapFrom(s => s.Title.CorrectValueFromServer()));
            CreateMap<BibliographicDetailApiModel, BibliographicDetail>()
                .ForMember(d => d.Author, o => o.MapFrom(s => s.Author.CorrectValueFromServer()))
                .ForMember(d => d.Description, o => o.MapFrom(s => s.Description.CorrectValueFromServer()))
                .ForMember(d => d.Edition, o => o.MapFrom(s => s.Edition.CorrectValueFromServer()))
                .ForMember(d => d.Title, o => o.MapFrom(s => s.Title.CorrectValueFromServer()))
                .ForMember(dest => dest.RequestabilityType, x => x.MapFrom<RequestabilityTypeValueResolver>())
                .ForMember(dest => dest.ExternalLinkList, x => x.MapFrom<ExternalLinksValueResolver>());


            CreateMap<ExternalLinkListApiModel, ExternalLinkList>();

            /**
             * PATRON
             * */
            CreateMap<AccessTokenApiModel, Token>();

            // E-title checkouts carry no record or material identifiers, so these members are set
            // to empty strings and are not matched by name.
            CreateMap<EtitleCheckoutDetailApiModel, Checkout>()
                .ForMember(dest => dest.MaterialTypeCode, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.ParentRecord, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.ParentRecordType, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.Record, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.RecordType, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.IsEBook, option => option.MapFrom(source => true))
                .ForMember(dest => dest.CanBeReturned, opt => opt.MapFrom(src => src.DeleteAction.Href.Length > 4))
                .ForMember(dest => dest.VendorName, option => option.MapFrom((source, dest, str, context) => context.Items[VendorContextKey]));

            CreateMap<EtitleHoldDetailApiModel, Hold>()
                .ForMember(dest => dest.HoldDate, option => option.MapFrom(source => source.PlacedDate.Date.ToString("yyy-MM-dd")))
                .ForMember(dest => dest.MaterialTypeCode, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.ParentRecord, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.ParentRecordType, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.Record, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.RecordType, option => option.MapFrom(source => string.Empty))
                .ForMember(dest => dest.DeleteHref, option => option.MapFrom(source => source.DeleteAction.Href))
                .ForMember(dest => dest.DeleteMethod, option => option.MapFrom(source => source.DeleteAction.Method))
                .ForMember(dest => dest.IsEBook, option => option.MapFrom(source => true))
                .ForMember(dest => dest.CanCancel, option => option.MapFrom(source => true))
                .ForMember(dest => dest.Modifiable, option => option.MapFrom(source => true))
                .ForMember(dest => dest.VendorName, option => option.MapFrom((src, dest, str, context) => context.Items[VendorContextKey]))
                ;
        }
        /// <summary>
        /// Turns the API's requestability string into the enum by exact, case-sensitive match, so
        /// "Physical", null or any unknown text resolves to None.
        /// </summary>
        public class RequestabilityTypeValueResolver : IValueResolver<BibliographicDetailApiModel, BibliographicDetail, RequestabilityTypes>
        {
            public RequestabilityTypes Resolve(BibliographicDetailApiModel source, BibliographicDetail destination, RequestabilityTypes destMember, ResolutionContext context)
            {
                switch (source.RequestabilityType)
                {
                    case "etitle":
                        return RequestabilityTypes.Etitle;
                    case "elink":
                        return RequestabilityTypes.Elink;
                    case "physical":
                        return RequestabilityTypes.Physical;
                    default:
                        return RequestabilityTypes.None;
                }
            }
        }
        /// <summary>
        /// Builds a fresh list of domain links and returns an empty list, never null, when the
        /// source or its link list is null.
        /// </summary>
        public class ExternalLinksValueResolver : IValueResolver<BibliographicDetailApiModel, BibliographicDetail, List<ExternalLinkList>>
        {
            public List<ExternalLinkList> Resolve(BibliographicDetailApiModel source, BibliographicDetail destination, List<ExternalLinkList> destMember, ResolutionContext context)
            {
                List<ExternalLinkList> externalLinks = new List<ExternalLinkList>();
                if (source?.ExternalLinkList == null)
                {
                    return externalLinks;
                }
                foreach (ExternalLinkListApiModel externalLink in source.ExternalLinkList)
                {
                    // The Uri is copied as is, while every "<img ...>" tag is cut out of the note;
                    // for example "See <img src=x.png> here" becomes "See  here". A null note
                    // stays null.
                    externalLinks.Add(new ExternalLinkList()
                    {
                        PublicNote = externalLink.PublicNote == null ? null : Regex.Replace(externalLink.PublicNote, "<img \\s*(.+?)\\s*>", string.Empty),
                        Uri = externalLink.Uri
                    });
                }
                return externalLinks;
            }
        }
    }
}
