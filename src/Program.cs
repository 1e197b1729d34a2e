/*
 * The program reads a control file named by the first command-line argument and shows what it
 * selects in a window. ControlFile parses that file once, in its constructor, into a user, a
 * country and optional State, County and City bounds. WhereClause, ToString and DataTable then
 * build a SQL filter, the window title and a one-row summary table from that stored state. Main
 * hands the ControlFile to MSAccessHelper.GetLocations, puts the result in a filling grid, and
 * docks the summary grid above it.
 */
using Microsoft.Web.WebView2.WinForms;
using System.Data.OleDb;
using System.Text;

namespace GeoDB_Display_and_Edit
{
    internal static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // The first argument is required; starting without one throws before any window is
            // created.
            ControlFile controlFile = new ControlFile(args[0]);
            Application.EnableVisualStyles();
            Form form = new Form() { Text = controlFile.ToString() };
            form.Controls.Add(new DataGridView() { Dock = DockStyle.Fill, DataSource = MSAccessHelper.GetLocations(controlFile) });
            // The filling grid is added first and this top grid second, so the top grid takes its
            // strip and the filling grid gets the space that is left.
            form.Controls.Add(new DataGridView() { Dock = DockStyle.Top, DataSource = controlFile.DataTable });
            Application.Run(form);
        }
    }
    public class ControlFile
    {
        private string User { get; set; } = string.Empty;
        private string Country { get; set; } = string.Empty;
        private Unit State = new Unit("State");
        private Unit County = new Unit("County");
        private Unit City = new Unit("City");

        public ControlFile(string controlFileName)
        {
            string[] lines = File.ReadAllLines(controlFileName);
            foreach (string line in lines)
            {
                // Both separators split the line, so "State=AL:GA" gives ["State", "AL", "GA"];
                // any value that itself contains '=' or ':' is cut at that point.
                string[] items = line.Split(new char[] { '=', ':' });
                switch (items[0].Trim())
                {
                    case "User":

                        // A key that appears again on a later line overwrites the earlier value.
                        User = getItems(items, 1);
                        break;
                    case "Country":

                        Country = getItems(items, 1);
                        break;
                    case "State":

                        // "State: AL" gives From "AL" and an empty To; a third field becomes To.
                        State = new Unit("State", getItems(items, 1), getItems(items, 2));
                        break;
                    case "County":

                        County = new Unit("County", getItems(items, 1), getItems(items, 2));
                        break;
                    case "City":

                        City = new Unit("City", getItems(items, 1), getItems(items, 2));
                        break;

                    // Blank lines also land here, because their key trims to an empty string; each
                    // one shows a message and parsing goes on.
                    default:
                        MessageBox.Show($"Invalid item in Control File: \"{items[0]}\"");
                        break;
                }
            }
        }
        public string WhereClause
        {
            get
            {
                // Country is always tested, even when empty, and each unit adds " AND ..." or
                // nothing. Country=US with State=AL:GA gives "WHERE Country = 'US' AND (State >=
                // 'AL' AND State <= 'GA')".
                StringBuilder clause = new StringBuilder($"WHERE Country = '{Unit.Quote(Country)}'");
                clause.Append(State.Statement);
                clause.Append(County.Statement);
                clause.Append(City.Statement);
                return clause.ToString();
            }
        }
        public override string ToString()
        {
            StringBuilder result = new StringBuilder($"{User}: {Country}");
            // The title shows the same SQL fragment as the filter, so it starts with "AND".
            if (State.Use) { result.Append(" " + State.Statement); }
            if (County.Use) { result.Append(" " + County.Statement); }
            if (City.Use) { result.Append(" " + City.Statement); }
            return result.ToString();
        }

        public System.Data.DataTable DataTable
        {
            get
            {
                System.Data.DataTable table = new System.Data.DataTable()
                {
                    TableName = "Control",
                    Columns = { "User", "Country", "States", "Counties", "Cities" }
                };
                System.Data.DataRow row = table.NewRow();
                row["User"] = User;
                row["Country"] = Country;
                // A unit in use shows its bounds: "AL:GA" for a range, ":TX" for a To alone.
                row["States"] = State.Use
                    ? State.From + (State.To.Length > 0 ? ":" + State.To : "")
                    : "";
                row["Counties"] = County.Use
                    ? County.From + (County.To.Length > 0 ? ":" + County.To : "")
                    : "";
                row["Cities"] = City.Use
                    ? City.From + (City.To.Length > 0 ? ":" + City.To : "")
                    : "";
                table.Rows.Add(row);
                return table;
            }
        }
        /// <summary>
        /// An index past the end returns an empty string, so a line with no value leaves that unit
        /// unused. Spaces are trimmed first and then any surrounding double quotes, so ' "New York"
        /// ' becomes New York.
        /// </summary>
        private string getItems(string[] items, int index) 
        {
            if (index < 0 || index >= items.Length) { return string.Empty; } 
            return items[index].Trim().TrimStart('"').TrimEnd('"');
        }
        private class Unit
        {
            public string Name { get; set; } = string.Empty;
            public string From { get; set; }
            public string To { get; set; }
            /// <summary>
            /// A unit filters as soon as either bound is set.
            /// </summary>
            public bool Use { get { return (From.Length + To.Length) > 0; } }

            public Unit(string name)
            {
                Name = name;
                From = string.Empty;
                To = string.Empty;
            }
            public Unit(string name, string from, string to)
            {
                Name = name; From = from; To = to;
            }

            public static string Quote(string value)
            {
                // Doubling each single quote keeps a value such as O'Brien inside its SQL literal
                // as 'O''Brien'; null becomes an empty string.
                return (value ?? string.Empty).Replace("'", "''");
            }

            public string Statement
            {
                get
                {
                    if (Use)
                    {
                        if (!string.IsNullOrEmpty(From))
                        {
                            if (!string.IsNullOrEmpty(To))
                            {
                                // Both bounds give an inclusive range compared as strings.
                                return $" AND ({Name} >= '{Quote(From)}' AND {Name} <= '{Quote(To)}')";
                            }
                            else
                            {
                                return $" AND {Name} = '{Quote(From)}'";
                            }
                        }
                        else if (!string.IsNullOrEmpty(To))
                        {
                            // With only To set, the unit filters on equality with To rather than
                            // as an upper bound.
                            return $" AND {Name} = '{Quote(To)}'";
                        }
                    } return string.Empty;
                }
            }
        }
    }
}
