/*
 * A WPF control that loads the saved configuration from a JSON file, signs an administrator in,
 * lists the account's vessels, and saves the chosen vessel and its token back to the same file. On
 * Loaded the file replaces the default config. Login posts the credentials and, when two-factor is
 * on, gets the final token from an OTP dialog. ShowVesselList then builds clickable rows. Each
 * row's handler fetches a vessel token and saves the config. One headers dictionary is created in
 * Login and passed along the whole chain, gaining the Authorization header on the way.
 */
using CloudApiClient;
using CloudApiClient.Http;
using FleetViewClient.Helper;
using FMSConfig.Admin;
using FMSLib;
using FMSLib.Models;
using FMSLib.Request.Account;
using FMSLib.Response.Account;
using log4net;
using log4net.Appender;
using log4net.Layout;
using log4net.Repository.Hierarchy;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;

namespace FMSConfig
{
    /// <summary>
    /// The shape of a non-empty error body: a list of messages that ShowErrors joins into a single
    /// message box.
    /// </summary>
    class ErrorList
    {
        public List<string> Error { get; set; }
    }

    public partial class Administrator : UserControl
    {
        private readonly WebClient webClient;
        private readonly Endpoints endpoint;

        /// <summary>
        /// A relative path, so it resolves against the process's current directory; the same path
        /// is read on load and written when a vessel is chosen.
        /// </summary>
        private const string CONFIG_FILE = @"json\fms.json";
        /// <summary>
        /// Stays the default (no bindings, VesselId 0) if loading fails. Its VesselId decides which
        /// row is highlighted first.
        /// </summary>
        private FMSLib.Models.Config config;

        private readonly ApiClient apiClient;

        /// <summary>
        /// The hover handlers test a row's selected state by comparing its Background reference
        /// with this field, so a selected row must be painted with this exact brush.
        /// </summary>
        Brush SELECTED_ROW_BACKGROUND_COLOR = Brushes.SteelBlue;
        Brush HOVER_ROW_BACKGROUND_COLOR = Brushes.AliceBlue;
        Brush NORMAL_ROW_BACKGROUND_COLOR = Brushes.White;

        Brush SELECTED_ROW_COLOR = Brushes.White;
        Brush NORMAL_ROW_COLOR = Brushes.Black;
        public Administrator()
        {
            InitializeComponent();
            webClient = new WebClient();
            endpoint = new Endpoints();
            apiClient = new ApiClient();

            config = new FMSLib.Models.Config
            {
                Bindings = new List<ConfiguredBinding>(),
                VesselId = 0
            };
            // Reading the file is deferred until the control is loaded, not done in the
            // constructor.
            Loaded += Administrator_Loaded;
        }

        private void Administrator_Loaded(object sender, RoutedEventArgs e)
        {
            var configFileText = "";
            // If reading or parsing throws, the message is shown and config keeps its previous
            // value.
            try {
                configFileText = File.ReadAllText(CONFIG_FILE);
                config = JsonConvert.DeserializeObject<FMSLib.Models.Config>(configFileText);
            } catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        /// <summary>
        /// An empty JSON object shows only the status code. Any other body is parsed as an
        /// ErrorList; for example, BadRequest with {"Error":["a","b"]} shows "a" and "b" on two
        /// lines, captioned BadRequest.
        /// </summary>
        private void ShowErrors(Tuple<ResponseInfo,string> response)
        {
            if (response.Item2 == "{}")
            {
                MessageBox.Show(response.Item1.StatusCode.ToString());
                return;
            }

            var errorList = JsonConvert.DeserializeObject<ErrorList>(response.Item2);
            MessageBox.Show(string.Join("\n", errorList.Error), response.Item1.StatusCode.ToString());
        }
        
        private void LoginForm_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter in the form runs the same Login as the button.
            if (e.Key == Key.Return) Login();
        }

        private void Login_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void ShowVesselList(Dictionary<string, string> headers, string token)
        {
            // This changes the caller's dictionary, so the JSON headers from Login stay. The same
            // dictionary, captured by each row's handler, later sends the bearer token with the
            // vessel-token request.
            headers["Authorization"] = "Bearer " + token;
            var response = webClient.Get(endpoint.GetAllVesselUrl, headers);

            // The status enum's name is compared, so only 200 counts as success.
            if (response.Item1.StatusCode.ToString() == "OK")
            {
                var vesselList = JsonConvert.DeserializeObject<List<IdName>>(response.Item2).OrderBy(v => v.Name).ToList();

                // New rows are appended to the table's first row group.
                TableRowGroup rowGroup =  this.vesselList.RowGroups.FirstOrDefault();
                foreach (var vessel in vesselList)
                {
                    var row = new TableRow();
                    var cell = new TableCell();
                    cell.BorderBrush = Brushes.Black;
                    cell.BorderThickness = new Thickness(0.5);

                    cell.Blocks.Add(new Paragraph(new Run(vessel.Id.ToString())));
                    row.Cells.Add(cell);

                    cell.Padding = new Thickness(5);

                    cell = new TableCell();
                    cell.BorderBrush = Brushes.Black;
                    cell.BorderThickness = new Thickness(0.5);
                    cell.Padding = new Thickness(5);
                    cell.Blocks.Add(new Paragraph(new Run(vessel.Name)));
                    row.Cells.Add(cell);

                    // Each loop pass captures its own vessel and row, so a click acts on the row
                    // that was clicked.
                    row.MouseDown += (s, ev) => OnVesselSelected(vessel, headers,rowGroup,row);

                    // Hover and leave recolor only rows that are not selected, so the selection
                    // highlight survives mouse movement.
                    row.MouseMove += (s, ev) => { if (row.Background != SELECTED_ROW_BACKGROUND_COLOR) row.Background = HOVER_ROW_BACKGROUND_COLOR; };
                    row.MouseLeave += (s, ev) => { if (row.Background != SELECTED_ROW_BACKGROUND_COLOR) row.Background = NORMAL_ROW_BACKGROUND_COLOR; };

                    
                    // Marks the vessel already saved in the config.
                    if (vessel.Id == this.config.VesselId)
                    {
                        row.Background = SELECTED_ROW_BACKGROUND_COLOR;
                        row.Foreground = SELECTED_ROW_COLOR;
                    }

                    rowGroup.Rows.Add(row);

                }
                // The login panel is swapped for the table only after the list loads.
                loginControl.Visibility = System.Windows.Visibility.Hidden;
                tableControl.Visibility = System.Windows.Visibility.Visible;

            }
            else ShowErrors(response);
        }


        private void Login()
        {
            try
            {
                var loginRequest = new LoginRequest()
                {
                    Username = usernameBox.Text,
                    Password = passwordBox.Password
                };

                var payload = JsonConvert.SerializeObject(loginRequest);

                // This dictionary travels through the OTP dialog and the vessel list, and gains
                // Authorization there.
                var headers = new Dictionary<string, string>()
            {
                { "Content-Type","application/json" },
                { "Accept","application/json" }
            };
                var response = webClient.Post(endpoint.LoginUrl, payload, headers);

                if (response.Item1.StatusCode.ToString() == "OK")
                {
                    LoginResponse loginResponse = JsonConvert.DeserializeObject<LoginResponse>(response.Item2);
                    // With two-factor on, the dialog gets the credentials, headers and first
                    // token. Only a true dialog result uses its token; cancelling leaves the login
                    // form in place.
                    if (loginResponse.tfaEnabled)
                    {

                        var otpDialog = new OTPDialog(usernameBox.Text, passwordBox.Password, headers, loginResponse.Token);
                        if (otpDialog.ShowDialog() == true)
                        {
                            ShowVesselList(headers, otpDialog.GetToken());
                        }
                    }
                    else { ShowVesselList(headers, loginResponse.Token); }
                }
                else ShowErrors(response);
            } catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }

        }

        private void OnVesselSelected(IdName vessel, Dictionary<string, string> headers, TableRowGroup rowGroup, TableRow row)
        {
            var dlgResult = MessageBox.Show("Do you want to set configuration to this vessel? (this action cannot be undo", "Confirm", MessageBoxButton.OKCancel);

            // Any answer but OK returns before the highlight or the config is touched.
            if (dlgResult != MessageBoxResult.OK) return;

            // Every row is reset first, so exactly one row ends up highlighted.
            foreach (var r in rowGroup.Rows)
            {
                r.Background = NORMAL_ROW_BACKGROUND_COLOR;
                r.Foreground = NORMAL_ROW_COLOR;
            }
            row.Background = SELECTED_ROW_BACKGROUND_COLOR;
            row.Foreground = SELECTED_ROW_COLOR;

            // The highlight is moved before the request, so it changes even if fetching the token
            // fails. A request that fails, or an error body that can't be read, shows its message.
            try
            {
                // The vessel id goes in the query string, and the bearer token from login comes
                // from the shared headers.
                var getVesselTokenResponse = webClient.Get($"{endpoint.GetVesselTokenUrl}?vesselId={vessel.Id}",headers);

                if (getVesselTokenResponse.Item1.StatusCode.ToString() == "OK")
                {
                    var loginResponse =  JsonConvert.DeserializeObject<LoginResponse>(getVesselTokenResponse.Item2);

                    // The in-memory config is updated and then written to CONFIG_FILE together
                    // with the bindings loaded at startup.
                    config.VesselId = vessel.Id;
                    config.VesselName = vessel.Name;
                    config.Token = loginResponse.Token;
                    BindingHelper.SaveBindingsToFile(config, apiClient, CONFIG_FILE, false);
                    MessageBox.Show($"Set {vessel.Name} vessel successfully!");
                }
                else ShowErrors(getVesselTokenResponse);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

    }
}
