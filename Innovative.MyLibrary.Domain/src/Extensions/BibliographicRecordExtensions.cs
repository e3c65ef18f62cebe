/*
 * Classifies a BibliographicRecord by format and by electronic vendor, and decides which actions
 * it allows. Each format test first checks MaterialTypeCode against a fixed list of codes, then
 * falls back to a case-insensitive match on MaterialSubCategory. The composite tests for physical,
 * audio and electronic items are built only from these format tests and the EBib vendor check.
 * Every test except CanPlaceHoldOnPhysicalItem accepts a null record: IsNotElectronicItem then
 * returns true, and the others return false.
 */
using Innovative.MyLibrary.Domain.Model.Services;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Innovative.MyLibrary.Domain.Extensions
{
    public static class BibliographicRecordExtensions
    {
        public static bool IsPhysicalBook(this BibliographicRecord record)
        {
            return record.IsBook() || record.IsLargePrint();
        }

        public static bool IsBook(this BibliographicRecord record)
        {
            if (record == null)
            {
                return false;
            }
            // List.Contains uses ordinal, case-sensitive equality, so a code of "BKS" misses here,
            // but a sub-category of "book" still matches below.
            if (new List<string>() { "a", "bks" }.Contains(record.MaterialTypeCode))
            {
                return true;
            }

            return CompareMaterialSubCatgories(record.MaterialSubCategory, "Book");
        }

        public static bool IsLargePrint(this BibliographicRecord record)
        {
            if (record == null)
            {
                return false;
            }

            if (new List<string>() { "q", "lpt" }.Contains(record.MaterialTypeCode))
            {
                return true;
            }

            return CompareMaterialSubCatgories(record.MaterialSubCategory, "Large Print");
        }

        public static bool IsAudio(this BibliographicRecord record)
        {
            return record.IsCDAudio() || record.IsEAudio();
        }

        public static bool IsCDAudio(this BibliographicRecord record)
        {
            if (record == null)
            {
                return false;
            }

            if (new List<string>() { "j", "m", "n", "abc", "abk", "abt", "mcd", "vgm" }.Contains(record.MaterialTypeCode))
            {
                return true;
            }

            var isCdAudio = false;
            // Either of the two sub-category spellings counts, and both are compared ignoring
            // case.
            if (CompareMaterialSubCatgories(record.MaterialSubCategory, "CD Audio") || 
                CompareMaterialSubCatgories(record.MaterialSubCategory, "MUSIC CD"))
                isCdAudio = true;

            return isCdAudio;
        }

        public static bool IsEAudio(this BibliographicRecord record)
        {
            if (record == null)
            {
                return false;
            }

            if (new List<string>() { "u", "aeb", "stm", "stv" }.Contains(record.MaterialTypeCode))
            {
                return true;
            }

            return CompareMaterialSubCatgories(record.MaterialSubCategory, "eAudio");
        }

        public static bool IsDVD(this BibliographicRecord record)
        {
            if (record == null)
            {
                return false;
            }

            // The match is case-sensitive, so a code such as "Dvd" is not accepted here and the
            // result then depends on MaterialSubCategory alone.
            if (new List<string>() { "DVDs", "DVD", "dvd" }.Contains(record.MaterialTypeCode))
            {
                return true;
            }

            return CompareMaterialSubCatgories(record.MaterialSubCategory, "DVD");
        }


        public static bool IsEBook(this BibliographicRecord record)
        {
            if (record == null)
            {
                return false;
            }

            if (new List<string>() { "v", "ebk", "elr", "emg" }.Contains(record.MaterialTypeCode))
            {
                return true;
            }

            return CompareMaterialSubCatgories(record.MaterialSubCategory, "eBook");
        }

        /// <summary>
        /// The tests run in order and stop at the first match. Books and large print pass before
        /// any electronic test. A record with code "j" and sub-category "eAudio" is both CD audio
        /// and eAudio, so the audio branch rejects it. A DVD-coded record whose EBib VendorId is
        /// "OVERDRIVE" fails the DVD branch.
        /// </summary>
        public static bool IsPhysicalItem(this BibliographicRecord record)
        {
            if (record.IsPhysicalBook())
            {
                return true;
            }

            if (record.IsAudio() && !record.IsEAudio())
            {
                return true;
            }

            if (record.IsDVD() && record.IsNotElectronicItem())
            {
                return true;
            }

            return false;
        }

        public static bool IsElectronicItem(this BibliographicRecord record)
        {
            return record.IsEBook() || record.IsEAudio() || record.IsOverDriveOr3M();
        }

        /// <summary>
        /// This is the exact negation of IsElectronicItem, written out term by term.
        /// </summary>
        public static bool IsNotElectronicItem(this BibliographicRecord record)
        {
            return !record.IsEBook() && !record.IsEAudio() && !record.IsOverDriveOr3M();
        }

        /// <summary>
        /// A null Requestable counts as not requestable. The record itself must not be null.
        /// </summary>
        public static bool CanPlaceHoldOnPhysicalItem(this BibliographicRecord record)
        {
            if (record.Requestable.HasValue)
            {
                return record.Requestable.Value;
            }

            return false;
        }

        /// <summary>
        /// Only vendor records qualify. The hold is offered when EBib.HoldAction has a non-blank
        /// Href, and ?. turns a missing HoldAction into false.
        /// </summary>
        public static bool CanBeOnHoldOverDriveOr3M(this BibliographicRecord record)
        {
            if (record.IsOverDriveOr3M())
            {
                return !string.IsNullOrWhiteSpace(record.EBib?.HoldAction?.Href);
            }

            return false;
        }

        /// <summary>
        /// Same rule as CanBeOnHoldOverDriveOr3M, but it checks CheckoutAction.Href.
        /// </summary>
        public static bool CanBeCheckedOut(this BibliographicRecord record)
        {
            if (record.IsOverDriveOr3M())
            {
                return !string.IsNullOrWhiteSpace(record.EBib?.CheckoutAction?.Href);
            }

            return false;
        }

        public static bool IsOverDriveOr3M(this BibliographicRecord record)
        {
            return record.IsOverDriveVendor() || record.Is3MVendor();
        }

        public static bool IsOverDriveVendor(this BibliographicRecord record)
        {
            return record.IsNamedVendor("OVERDRIVE");
        }

        public static bool Is3MVendor(this BibliographicRecord record)
        {
            return record.IsNamedVendor("_3M");
        }

        /// <summary>
        /// The comparison is exact and case-sensitive, so a VendorId of "overdrive" does not match
        /// "OVERDRIVE".
        /// </summary>
        static bool IsNamedVendor(this BibliographicRecord record, string vendorName)
        {
            if (record?.EBib == null)
            {
                return false;
            }
            return record.EBib.VendorId == vendorName;
        }

        /// <summary>
        /// The result depends only on format codes and sub-category, not on any EBib vendor.
        /// </summary>
        public static bool CanHaveExternalLinks(this BibliographicRecord record)
        {
            return record.IsEAudio() || record.IsEBook();
        }

        /// <summary>
        /// Both VendorId and VendorResourceId must be non-empty, whatever the vendor is.
        /// Whitespace-only values count as present because IsNullOrEmpty is used.
        /// </summary>
        public static bool IsSupportedIntegratedEMaterial(this BibliographicRecord record)
        {
            if (!string.IsNullOrEmpty(record?.EBib?.VendorId))
            {
                return !string.IsNullOrEmpty(record?.EBib?.VendorResourceId);
            }

            return false;
        }

        /// <summary>
        /// A blank expected value never matches. string.Compare sorts a null subCategory before any
        /// string, so a null subCategory also yields false.
        /// </summary>
        private static bool CompareMaterialSubCatgories(string subCategory, string value)
        {
            return !string.IsNullOrWhiteSpace(value) && string.Compare(subCategory, value, StringComparison.OrdinalIgnoreCase) == 0;
        }
    }
}
