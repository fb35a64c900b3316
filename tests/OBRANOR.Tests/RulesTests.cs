/*
 * Tests rules that need no running app. These are query decoding, dictionary lookups with
 * defaults, building command URLs and mapping command names, and cover image paths. They also
 * cover how setting AppStatus.Account fills or clears the access values, and how
 * CustomersDataAccess inserts, updates and orders accounts. No test here calls Start, but each
 * still gets the fresh HOME and AppStatus from the base constructor.
 */
using System;
using System.Collections.Generic;
using System.IO;
using OBRANOR.LocalDataAccess;
using Xunit;

namespace OBRANOR.Tests
{
    public class RulesTests : AppTest
    {
        [Fact]
        public void QueriesDecodeAsDocumented()
        {
            // Both & and ; separate pairs and only the first = splits one. A repeated key joins
            // its values with a comma, and a key without = maps to "". So a=1 and a=2 give "1,2",
            // and b=x=y gives "x=y".
            Uri uri = new Uri("https://x.example/p?a=1&b=x=y;a=2&c");

            // The static helper and the extension method must give the same result.
            foreach (Dictionary<string, string> query in new[] { Utilities.DecodeQueryParameters(uri), uri.DecodeQueryParameters() })
            {
                Assert.Equal(new Dictionary<string, string> { ["a"] = "1,2", ["b"] = "x=y", ["c"] = "" }, query);
            }
            Assert.Empty(Utilities.DecodeQueryParameters(new Uri("https://x.example/p")));
            // A null Uri throws rather than giving an empty dictionary.
            Assert.Throws<ArgumentNullException>(() => UriHelper.DecodeQueryParameters(null));
        }

        [Fact]
        public void DictionaryValuesDecodeAndMissingKeysGiveDefaults()
        {
            // The n value is both URL-decoded and HTML-decoded: %20 becomes a space and &amp;
            // becomes &, giving "Tom & Jerry".
            Dictionary<string, string> query = new Dictionary<string, string> { ["n"] = "Tom%20&amp;%20Jerry", ["tid"] = "5", ["i"] = "x" };

            Assert.Equal("Tom & Jerry", Utilities.GetStrDictValue(query, "n"));
            // A missing string key gives "". A missing or non-numeric int gives -1, so both i =
            // "x" and the absent id read -1.
            Assert.Equal("", Utilities.GetStrDictValue(query, "u"));
            Assert.Equal((5, -1, -1), (Utilities.GetIntDictValue(query, "tid"), Utilities.GetIntDictValue(query, "i"), Utilities.GetIntDictValue(query, "id")));
        }

        [Fact]
        public void CommandUrlsAndMobileCommands()
        {
            AppStatus status = AppStatus.Instance;
            status.AccessURL = "https://central.readingportal.example";
            status.TenID = 5;
            status.UserDeviceKey = "key";

            // UserLogin appends tid and the device key to the access URL; LibrarySelect uses the
            // access URL alone.
            Assert.Equal("https://central.readingportal.example/app/app0a.aspx?m=y&tid=5&id=key", Utilities.BuildCommandUrl(CommandUrl.UserLogin, status));
            Assert.Equal("https://central.readingportal.example/app/app0.aspx?m=y", Utilities.BuildCommandUrl(CommandUrl.LibrarySelect, status));
            // Names match case-sensitively, so upper-case FML maps to Unknown.
            Assert.Equal(
                new[] { MobileCommands.FirstMobileLogin, MobileCommands.MobileLogin, MobileCommands.MobileRegistration, MobileCommands.DeleteCachedLogin, MobileCommands.LibrarySelection, MobileCommands.Unknown },
                Array.ConvertAll(new[] { "fml", "uml", "mr", "dma", "lsel", "FML" }, Utilities.GetMobileCommand));
        }

        [Fact]
        public void CoverImageLocationDeletesAnOldCoverUnlessAskedToKeepIt()
        {
            // The first call only yields the path; the file written there shows whether later
            // calls delete it.
            string cover = Utilities.CoverImageLocation("book");
            File.WriteAllText(cover, "jpeg");

            // With false the existing file is kept and the same path returned; without it the file
            // is deleted.
            Assert.Equal(cover, Utilities.CoverImageLocation("book", false));
            Assert.True(File.Exists(cover));
            Utilities.CoverImageLocation("book");
            Assert.False(File.Exists(cover));
        }

        [Fact]
        public void TheAccountSetsTheAccessDomainAndNullClearsIt()
        {
            AppStatus status = AppStatus.Instance;

            status.Account = new Customer { LibraryUrl = "https://central.readingportal.example/", UserDeviceKey = "key", TenId = 5 };
            // The library host central.readingportal.example gives the access domain
            // readingportal.example.
            Assert.Equal(("readingportal.example", "key", 5, true), (status.AccessDomain, status.UserDeviceKey, status.TenID, status.AccountSelected));

            status.Account = null;
            // Clearing the account empties the URL, domain and key, but TenID keeps 5.
            Assert.Equal(("", "", "", 5, false), (status.AccessURL, status.AccessDomain, status.UserDeviceKey, status.TenID, status.AccountSelected));
        }

        [Fact]
        public void CustomersAreInsertedUpdatedAndTheLastUsedComesFirst()
        {
            CustomersDataAccess data = new CustomersDataAccess();
            // An empty store gives null rather than throwing.
            Assert.Null(data.GetLastUsedOrFirstCustomer());

            Customer older = Save(East, "older", 60);
            Customer newer = Save(East, "newer", 5);
            // SaveCustomer sets Id on the object passed in, and ids rise in insert order.
            Assert.True(older.Id > 0 && newer.Id > older.Id);
            Assert.Equal("newer", data.GetLastUsedOrFirstCustomer().UserDeviceKey);

            older.LastUsed = DateTime.Now;
            // Saving an object that already has an Id updates that row and returns its id, so the
            // count stays two.
            Assert.Equal(older.Id, data.SaveCustomer(older));
            Assert.Equal("older", data.GetLastUsedOrFirstCustomer().UserDeviceKey);
            Assert.Equal(2, new CustomersDataAccess().Customers.Count);
        }
    }
}
