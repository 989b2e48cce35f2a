/*
 * xUnit tests that drive Form1Controller's check-out, check-in and status calls and read the
 * results back through its status queries. Three helpers each create a new part, design or service
 * request and return its number. Status reads one field of the first row that the matching status
 * query returns. Each test runs its body in Ui.Run, with trailing tuples naming a form and the
 * code that fills in and confirms it.
 */
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using TELRERIX.Controllers;
using TELRERIX.Data;
using TELRERIX.Forms;
using Xunit;

namespace TELRERIX.Tests
{
    /// <summary>
    /// Check-out, check-in and status updates through Form1Controller against the stand-in server.
    /// </summary>
    public class CheckOutTests
    {
        readonly Form1Controller controller = new Form1Controller();

        /// <summary>
        /// Status is "1" when logic is required and "0" otherwise, and FootprintStatus follows the
        /// same rule for footprint, so a side that is not required starts at "0".
        /// </summary>
        internal static int NewPart(bool logic, bool footprint)
        {
            string id = HttpIO.AddPartRequest(JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "ptM", "Acme" }, { "ptPN", Ui.Unique("PN") },
                { "LogicRequired", logic ? "YES" : "NO" }, { "FootprintRequired", footprint ? "YES" : "NO" },
                { "Status", logic ? "1" : "0" }, { "FootprintStatus", footprint ? "1" : "0" }
            }));
            // int.Parse throws FormatException if the server returns no number.
            return int.Parse(id);
        }

        internal static int NewDesign()
        {
            return int.Parse(new FormRequestDesignController().RestAddDesignRequestQuote(new Dictionary<string, string>
            {
                { "ContactName", "Tester" }, { "Description", Ui.Unique("design") }, { "Attachment", "" }
            }));
        }

        internal static int NewService()
        {
            // Status is sent empty; the service test shows the request reads back as "1".
            return int.Parse(new Form1Controller().RestAddService(JsonConvert.SerializeObject(new Dictionary<string, string>
            {
                { "Description", Ui.Unique("service") }, { "Status", "" }
            })));
        }

        /// <summary>
        /// "part" and "design" pick those queries; any other kind reads a service request. Throws
        /// if the query returns no rows.
        /// </summary>
        string Status(string kind, int key, string field = "Status")
        {
            List<Dictionary<string, string>> rows = kind == "part" ? controller.RestGetPartStatus(key)
                : kind == "design" ? controller.RestGetDesignStatus(key) : controller.RestGetServiceStatus(key);
            return rows[0][field];
        }

        [Fact]
        public void ADesignIsCheckedOutThenInAndRefusedOutOfTurn()
        {
            Ui.Run(() =>
            {
                int key = NewDesign();
                // Check-in before any check-out is refused, and the status stays "1".
                Assert.False(controller.CheckInDesignRequest(key, "lib"));
                Assert.Equal("1", Status("design", key));
                Assert.True(controller.CheckOutDesignRequest(key, "lib"));
                Assert.Equal("3", Status("design", key));
                // A second librarian cannot take a request that is already checked out, and the
                // first keeps it.
                Assert.False(controller.CheckOutDesignRequest(key, "other"));
                Assert.Equal("lib", controller.RestGetDesignStatus(key)[0]["Librarian"]);
                // Check-in by the holder moves the status from "3" to "4".
                Assert.True(controller.CheckInDesignRequest(key, "lib"));
                Assert.Equal("4", Status("design", key));
            });
        }

        [Fact]
        public void AServiceRequestIsCheckedOutThenInButNotOnceCancelled()
        {
            Ui.Run(() =>
            {
                int key = NewService();
                Assert.Equal("1", Status("service", key));
                Assert.True(controller.CheckOutServiceRequest(key, "lib"));
                Assert.Equal("3", Status("service", key));
                Assert.True(controller.CheckInServiceRequest(key, "lib"));
                Assert.Equal("4", Status("service", key));

                // After cancelling, with status "10", both check-out and check-in are refused and
                // the status is unchanged.
                Assert.True(controller.RestUpdateServiceRequestStatus(key, RequestStatusCodes.STATUS_CANCELLED));
                Assert.False(controller.CheckOutServiceRequest(key, "lib"));
                Assert.False(controller.CheckInServiceRequest(key, "lib"));
                Assert.Equal("10", Status("service", key));
            });
        }

        [Fact]
        public void APartsLogicAndFootprintAreCheckedOutAndInApart()
        {
            // The trailing tuple clicks OK on FormRequestCheckOutDesigner, leaving both boxes at
            // their default tick.
            Ui.Run(() =>
            {
                int logicOnly = NewPart(true, false);
                Assert.True(controller.CheckOutPartRequest(logicOnly, "lib", true, false));
                Assert.Equal("3", Status("part", logicOnly));
                // A repeat check-out of a side that is already out is refused, as is the repeat
                // check-in below.
                Assert.False(controller.CheckOutPartRequest(logicOnly, "lib", true, false));
                // In these calls the middle argument is 1 for logic, 2 for footprint and 3 for
                // both.
                Assert.True(controller.CheckInPartRequest(logicOnly, 1, "lib"));
                Assert.Equal("4", Status("part", logicOnly));
                Assert.False(controller.CheckInPartRequest(logicOnly, 1, "lib"));

                int footprintOnly = NewPart(false, true);
                Assert.True(controller.CheckOutPartRequest(footprintOnly, "lib", false, true));
                Assert.Equal("3", Status("part", footprintOnly, "FootprintStatus"));
                Assert.Equal("lib", Status("part", footprintOnly, "FootprintLibrarian"));
                // Logic was not required, so its status stays "0" while the footprint goes out.
                Assert.Equal("0", Status("part", footprintOnly));
                Assert.True(controller.CheckInPartRequest(footprintOnly, 2, "lib"));
                Assert.Equal("4", Status("part", footprintOnly, "FootprintStatus"));

                int both = NewPart(true, true);
                Assert.True(controller.CheckOutPartRequest(both, "lib", true, true));
                Assert.Equal("3", Status("part", both));
                Assert.Equal("3", Status("part", both, "FootprintStatus"));
                Assert.True(controller.CheckInPartRequest(both, 3, "lib"));
                Assert.Equal("4", Status("part", both));
                Assert.Equal("4", Status("part", both, "FootprintStatus"));

                int cancelled = NewPart(true, true);
                // Cancelling only the footprint blocks a check-out of both sides, and the logic
                // status stays "1".
                Assert.True(controller.RestUpdatePartRequestFootprintStatus(cancelled, RequestStatusCodes.STATUS_CANCELLED));
                Assert.False(controller.CheckOutPartRequest(cancelled, "lib", true, true));
                Assert.Equal("1", Status("part", cancelled));
            },
            ("FormRequestCheckOutDesigner", f => Ui.Click(f, "buttonOK")));
        }

        [Fact]
        public void StatusUpdatesAreReadBackAndTheDialogOffersWhatTheUserMayChoose()
        {
            Ui.Run(() =>
            {
                int part = NewPart(true, true);
                // The first FormUpdateStatus handler picks RELEASED and ticks footprint, so the
                // call returns "8" and leaves isFootprint set.
                string chosen = controller.UpdateStatusDialog(true, false, true, false);
                Assert.Equal("8", chosen);
                Assert.True(controller.RestUpdatePartRequestStatus(part, int.Parse(chosen)));
                Assert.Equal("8", Status("part", part));
                Assert.True(FormUpdateStatus.isFootprint);

                int design = NewDesign();
                // The second handler finds only APPROVED and CANCELLED offered, which is the
                // company-user filter, and picks CANCELLED; it reads back as "10". Component is 0
                // because this call is not for a part.
                chosen = controller.UpdateStatusDialog(false, true, false, false);
                Assert.Equal(0, FormUpdateStatus.Component);
                Assert.True(controller.RestUpdateDesignRequestStatus(design, int.Parse(chosen)));
                Assert.Equal("10", Status("design", design));

                // A request number with no record is refused.
                Assert.False(controller.RestUpdateDesignRequestStatus(999999, 1));
            },
            ("FormUpdateStatus", f =>
            {
                Ui.Find<System.Windows.Forms.ComboBox>(f, "comboStatus").SelectedItem = "RELEASED";
                Ui.Find<System.Windows.Forms.CheckBox>(f, "checkFootprint").Checked = true;
                Ui.Click(f, "buttonOK");
            }),
            ("FormUpdateStatus", f =>
            {
                System.Windows.Forms.ComboBox statuses = Ui.Find<System.Windows.Forms.ComboBox>(f, "comboStatus");
                Assert.Equal(new object[] { "APPROVED", "CANCELLED" }, statuses.Items.Cast<object>());
                statuses.SelectedItem = "CANCELLED";
                Ui.Click(f, "buttonOK");
            }));
        }
    }
}
