/*
 * Collects a one-time code and posts it as JSON, together with the stored username and password,
 * to the verify-OTP endpoint. On an OK status it keeps the returned token and closes the window
 * with a true result. Any other status shows the server's errors instead. The caller reads the new
 * token through GetToken after the dialog returns.
 */
using CloudApiClient.Http;
using FMSLib.Request.Account;
using FMSLib.Response.Account;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Endpoints = FMSLib.Endpoints;

namespace FMSConfig.Admin
{
	/// <summary>
	/// Interaction logic for OTPDialog.xaml
	/// </summary>
	public partial class OTPDialog : Window
	{

		private readonly Dictionary<string, string> headers;
		private readonly WebClient webClient;
		private readonly Endpoints endpoint;
		private readonly string Username;
		private readonly string Password;
		private string token;
		public OTPDialog(string Username, string Password, Dictionary<string, string> headers, string token)
		{
			this.Username = Username;
			this.Password = Password;
			this.headers = headers;
			// The header is written into the dictionary the caller passed in, not into a copy, so
			// the caller's headers carry this bearer token from then on.
			this.headers["Authorization"] = "Bearer "+ token;
			webClient = new WebClient();
			endpoint = new Endpoints();
			WindowStartupLocation = WindowStartupLocation.CenterScreen;
			InitializeComponent();
			this.OTPTextBox.Focus();
		}
		

		/// <summary>
		/// This is null until a verification succeeds, so read it only after the dialog has closed
		/// with true.
		/// </summary>
		public string GetToken()
		{
			return token;
		}

		private void LoginForm_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.Key == Key.Return)
			{
				Login();
			}
		}
		private void Login_Click(object sender, RoutedEventArgs e)
		{
			Login();
		}
		private void Login()
		{
			OTPConfirmRequest request = new OTPConfirmRequest { OTP = OTPTextBox.Text, Username = Username, Password = Password };
			string payload = JsonConvert.SerializeObject(request);


			Tuple<ResponseInfo, string> response = webClient.Post(endpoint.VerifyOTPUrl, payload, headers);
			// Only a status whose text is "OK" counts as success; every other status goes to
			// ShowErrors.
			if (response.Item1.StatusCode.ToString() == "OK")
			{
				var loginResponse = JsonConvert.DeserializeObject<LoginResponse>(response.Item2);
				token = loginResponse.Token;
				// Setting DialogResult closes the window and makes ShowDialog return true.
				DialogResult = true;
			}
			else
			{
				ShowErrors(response);
			}
		}

		private void ShowErrors(Tuple<ResponseInfo, string> response)
		{
			// A body of "{}" has no error list, so only the status text is shown.
			if (response.Item2 == "{}")
			{
				System.Windows.MessageBox.Show(response.Item1.StatusCode.ToString());
			}
			else
			{
				ErrorList errors = JsonConvert.DeserializeObject<ErrorList>(response.Item2);
				System.Windows.MessageBox.Show(string.Join("\n", errors.Error), response.Item1.StatusCode.ToString());
			}

		}
	}
}
