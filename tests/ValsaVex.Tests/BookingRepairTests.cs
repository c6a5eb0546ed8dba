/*
 * Covers booking resources, which are headers with item lists, and repairs. BookingManager is
 * expected to reuse a header whose trimmed name matches in any case, to trim stored values, to
 * skip an edit whose LastUpdated is older than the stored row, to report taken names and to delete
 * a header with its items. RepairDataManager is expected to save a repair with its parts, to read
 * rows with NULL columns, to keep one status per customer and rep, and to list references,
 * disclaimers and the default status. BranchTestData.Tag keeps the names of each run apart.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValsaVex.Booking;
using ValsaVex.Booking.Data;
using ValsaVex.Booking.DataModel;
using ValsaVex.Repairs;
using ValsaVex.Repairs.Data;
using Xunit;

namespace ValsaVex.Tests
{
    /// <summary>Booking resources (BookingManager) and repairs (RepairDataManager).</summary>
    public class BookingRepairTests
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so the schema is ensured first every time.
        /// </summary>
        public BookingRepairTests()
        {
            Database.EnsureCreated();
        }

        private static BookingAssociation Association(string header, params string[] items)
        {
            return new BookingAssociation
            {
                _resourceheader = new TblResourceHeader { ResourceHeaderName = header, ResourceHeaderDescription = "desc ", ResourceColour = " red" },
                _resourcelist = items.Select(i => new TblResource { ResourceName = i, ResourceDescription = i + " desc" }).ToList()
            };
        }

        [Fact]
        public void Headers_and_items_are_created_looked_up_and_edited()
        {
            string u = BranchTestData.Tag(), rooms = "rooms" + u, cars = "cars" + u;
            var bm = new BookingManager();

            var header = bm.CreateResourceHeader(new TblResourceHeader { ResourceHeaderName = rooms, ResourceHeaderDescription = "Rooms", ResourceColour = "blue", CreatedDate = DateTime.Now, LastUpdated = DateTime.Now });
            // The first association names the existing rooms header in upper case with spaces
            // around it, and the second brings a new cars header.
            var added = bm.AddResourceInformationCollection(new List<ResourceAssociation>
            {
                new ResourceAssociation { _associationlist = new List<BookingAssociation> { Association(" " + rooms.ToUpper() + " ", " Room 1 ", "Room 2"), Association(cars, "Car 1") } }
            });

            Assert.True(header.ResoruceHeaderID > 0);
            Assert.Equal(2, added._associationlist.Count);
            // A single match proves the padded upper-case name was folded onto the header made
            // above.
            Assert.Single(bm.GetResourceHeaderByName(rooms));                      // the existing header was reused, not added again
            var roomItems = bm.GetResourceListByResourceHeader(rooms);
            // " Room 1 " is expected back trimmed.
            Assert.Equal(new[] { "Room 1", "Room 2" }, roomItems.Select(r => r.ResourceName).OrderBy(n => n));
            var carHeader = bm.GetResourceHeaderByName(cars).Single();
            Assert.Equal("red", carHeader.ResourceColour);
            // GetResourceByResourceCatID takes the header's id, because items keep it as
            // ResourceCatID.
            Assert.Equal("Car 1", bm.GetResourceByResourceCatID(carHeader.ResoruceHeaderID).Single().ResourceName);

            // The padded item name is expected to match "Room 1".
            var room1 = bm.GetResourceInformationByHeaderIdAndResourceCategoryName(header.ResoruceHeaderID, " Room 1 ");
            Assert.Equal(header.ResoruceHeaderID, room1.ResourceCatID);
            // A blank name gives a placeholder under the header with ResourceID 0, while an
            // unknown name at 628 gives null.
            var placeholder = bm.GetResourceInformationByHeaderIdAndResourceCategoryName(header.ResoruceHeaderID, " ");
            Assert.Equal(0, placeholder.ResourceID);
            Assert.Equal(header.ResoruceHeaderID, placeholder.ResourceCatID);
            Assert.Null(bm.GetResourceInformationByHeaderIdAndResourceCategoryName(header.ResoruceHeaderID, "Room 9"));
            // The text is the header name followed by the item name in brackets, e.g. "roomsX(Room
            // 1)".
            Assert.Equal(rooms + "(Room 1)", bm.GetResourceHeaderTextConcatenatedWithResourceCategoryText(header.ResoruceHeaderID.ToString(), room1.ResourceID.ToString()));

            // This copy is dated one minute before the stored Room 1, so its rename is expected to
            // be skipped; the next one is dated later, so its rename to "Suite 2" should be
            // applied.
            var stale = new TblResource { ResourceID = room1.ResourceID, ResourceCatID = room1.ResourceCatID, ResourceName = "Stale", LastUpdated = room1.LastUpdated.Value.AddMinutes(-1) };
            var fresh = new TblResource { ResourceID = roomItems.Single(r => r.ResourceName == "Room 2").ResourceID, ResourceCatID = header.ResoruceHeaderID, ResourceName = "Suite 2", ResourceDescription = "big", LastUpdated = DateTime.Now.AddMinutes(1) };
            var edited = bm.EditResourceItemListByAssociation(new BookingAssociation { _resourceheader = header, _resourcelist = new List<TblResource> { stale, fresh } });

            Assert.Equal(rooms, edited._resourceheader.ResourceHeaderName);
            // A new manager reads the items back from the database rather than from the one that
            // made the edit.
            Assert.Equal(new[] { "Room 1", "Suite 2" }, new BookingManager().GetResourceListByResourceHeader(rooms).Select(r => r.ResourceName).OrderBy(n => n));
        }

        [Fact]
        public void Validation_finds_taken_header_and_item_names()
        {
            string u = BranchTestData.Tag(), rooms = "rooms" + u;
            var bm = new BookingManager();
            bm.AddResourceInformationCollection(new List<ResourceAssociation>
            {
                new ResourceAssociation { _associationlist = new List<BookingAssociation> { Association(rooms, "room 1") } }
            });
            var header = bm.GetResourceHeaderByName(rooms).Single();

            // ValidateResourceHeaderName returns true when the name is already taken, whatever its
            // case.
            Assert.True(bm.ValidateResourceHeaderName(rooms.ToUpper()));
            Assert.False(bm.ValidateResourceHeaderName("halls" + u));
            // Only the names not yet taken come back.
            Assert.Equal(new[] { "halls" + u }, bm.CheckForHeaderResourceList(new List<string> { rooms, "halls" + u }));
            Assert.False(bm.ValidateResourceWithHeaderAndItename(rooms, "room 1"));    // false: the pair is taken
            Assert.True(bm.ValidateResourceWithHeaderAndItename(rooms, "room 2"));
            // Leaving out the header's own id, no other header has this name, so the answer is
            // false; with Code 0 at 656 the upper-case name is found.
            Assert.False(bm.CheckForHeaderResourceByResourceheaderNameIgnoreId(new ResourceMainHeader { Code = header.ResoruceHeaderID, HeaderName = rooms }));
            Assert.True(bm.CheckForHeaderResourceByResourceheaderNameIgnoreId(new ResourceMainHeader { Code = 0, HeaderName = rooms.ToUpper() }));

            // Deleting by name removes the header, and the two checks after it expect its items
            // gone as well.
            Assert.True(bm.DeleteHeaderAndDetailsForResourceByHeaderName(rooms));
            Assert.Empty(new BookingManager().GetResourceHeaderByName(rooms));
            Assert.Empty(new BookingManager().GetResourceByResourceCatID(header.ResoruceHeaderID));
        }

        /// <summary>
        /// Builds a booked repair at a fixed time, with a quote and tax filled in; the caller gives
        /// the customer and job number.
        /// </summary>
        private static WReturns Repair(int customer, string job)
        {
            var now = new DateTime(2021, 3, 1, 10, 0, 0);
            return new WReturns
            {
                CustomerID = customer, DateAdded = now, ContactNumber = "0400000000", Repairer = "Fixit", PhType = "Phone X", IMEI = "359000000000011",
                FaultDescription = "cracked screen", BranchName = "Main", SalesRep = "Sam", DateInspected = now, DateExpected = now.AddDays(7),
                FreightAmount = 0, LabourAmount = 50, LabourHours = 1, QuotedAmount = 150, CustomerCollected = false, JobNumber = job, LoanPhoneID = false,
                QuoteFirst = true, RepairerQuoted = false, QuoteAccept = false, QuoteReject = false, QuoteOver = false, FaultyRtrn = false, Gst = 15,
                PriceCost = 100, SaleId = 0, Pricerrp = 165, SalesTax = 15, Quantity = 1, status = "Booked"
            };
        }

        [Fact]
        public void Repair_is_saved_with_its_parts_and_the_customer_status_is_kept_per_rep()
        {
            string u = BranchTestData.Tag();
            // A random customer id keeps this run's status rows apart from those of earlier runs.
            int customer = new Random().Next(100000, 999999);
            var rdm = new RepairDataManager();

            var saved = rdm.SaveRepair(Repair(customer, "JOB" + u), new List<WParts>
            {
                new WParts { Barcode = "P1", PartReplaced = "Screen", PartAmount = 80m, IsRepairItem = true },
                new WParts { Barcode = "P2", PartReplaced = "Seal", PartAmount = 5m, IsRepairItem = true },
            });

            Assert.True(saved.ID > 0);
            using (var db = Database.Client())
            {
                // The amount, branch, quantity and weight columns allow NULL, and such a row is read.
                db.ExecuteCommand("UPDATE WReturns SET GstfreeAmt = NULL, OrigBranchCode = NULL, Quantity = NULL, WeightIn = NULL, WeightOut = NULL WHERE ID = {0}", saved.ID);
                // Reading the row after the NULL update shows that those columns load as NULL.
                Assert.Equal("JOB" + u, db.WReturns.Single(r => r.ID == saved.ID).JobNumber);
                // The parts are tied to the repair by RepairID.
                Assert.Equal(new[] { "Screen", "Seal" }, db.WParts.Where(p => p.RepairID == saved.ID).Select(p => p.PartReplaced).OrderBy(p => p));
            }

            // The padded rep and status are expected back trimmed, as "Warning".
            new RepairDataManager().SaveCustomerStatus(new CustomerStatus { CustomerID = customer, SalesrepName = " Sam ", CustomerStatusType = "Warning ", Details = "slow payer" });
            Assert.Equal("Warning", new RepairDataManager().getCustomerSatusByCustomerId(customer).CustomerStatusType);
            // The same customer and rep after trimming is expected to replace the first status
            // rather than add a second.
            new RepairDataManager().SaveCustomerStatus(new CustomerStatus { CustomerID = customer, SalesrepName = "Sam", CustomerStatusType = "OK", Details = "paid up" });
            var status = new RepairDataManager().getCustomerSatusByCustomerId(customer);
            Assert.Equal("OK", status.CustomerStatusType);
            Assert.Equal("paid up", status.Details);
        }

        [Fact]
        public void Repair_references_disclaimers_and_the_default_status_are_listed()
        {
            string u = BranchTestData.Tag();
            using (var db = Database.Client())
            {
                // The reference is inserted with raw SQL, and a four-character slice of the tag
                // keeps the name short.
                db.ExecuteCommand("INSERT INTO RefRepairRef (ReferenceType, ReferenceName) VALUES ({0}, {1})", "Fault", "Screen" + u.Substring(0, 4));
                // Default statuses are seeded only when none exists; the padded " Booked In " is
                // expected back trimmed at 725.
                if (!db.RefRepairStatus.Any(s => s.DefaultStatus || s.DisplayOrder == 1))
                {
                    db.RefRepairStatus.InsertOnSubmit(new RefRepairStatus { Status = " Booked In ", DisplayOrder = 1, DefaultStatus = true, IsRepairComplete = false, IsQuoteFirst = false });
                    db.RefRepairStatus.InsertOnSubmit(new RefRepairStatus { Status = "Done", DisplayOrder = 2, IsRepairComplete = true, IsQuoteFirst = false });
                }
                db.RefDisclaimers.InsertOnSubmit(new ValsaVex.Maintenance.Data.RefDisclaimers { OrderNo = 1, Description = "Data may be lost " + u, DiscType = "Repair" });
                db.SubmitChanges();
            }
            var rdm = new RepairDataManager();

            Assert.Contains(rdm.RepairReferenceList(), r => r.ReferenceName == "Screen" + u.Substring(0, 4) && r.ReferenceType == "Fault");
            // The disclaimers come back as a dictionary, and the test looks only at its values.
            Assert.Contains("Data may be lost " + u, rdm.ListOfRepairDisclaimers().Values);
            Assert.Equal("Booked In", rdm.DefaultRepairStatus());
        }
    }
}
