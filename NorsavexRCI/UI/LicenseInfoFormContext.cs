using System;
using System.Collections.Generic;
using System.Globalization;
using Norsavex.RCI.Protocol;

namespace Norsavex.RCI.UI
{
	/// <summary>
	/// The texts of the licence information dialog for a licence from the server; a null
	/// licence means none was found.
	/// </summary>
	internal sealed class LicenseInfoFormContext
	{
		public LicenseInfoFormContext(LicenseInfo license)
		{
			if (license == null)
			{
				Kind = RESX.LicenseNotFoundMessage;
				Details = string.Empty;
				return;
			}

			Kind = license.IsPermanent ? ConnectFormResources.PermanentLicenseCaption : ConnectFormResources.TemporaryLicenseCaption;
			var lines = new List<string>();
			if (!string.IsNullOrEmpty(license.Owner))
				lines.Add(license.Owner);
			if (license.ExpirationTime is DateTime expiration)
			{
				lines.Add($"{ConnectFormResources.ExpiredCaption}: {expiration.ToLocalTime().ToString("g", CultureInfo.CurrentCulture)}");
				if (license.Expired)
					lines.Add(RESX.LicenseExpiredMessage);
				else
					lines.Add($"{ConnectFormResources.ExpireCaption}: {Math.Ceiling((expiration - DateTime.UtcNow).TotalDays)} d");
				// A temporary licence locks access once it runs out.
				if (!license.IsPermanent)
					lines.Add(ConnectFormResources.AtferCaption);
			}
			Details = string.Join(Environment.NewLine, lines);
		}

		public string Kind { get; }

		public string Details { get; }
	}
}
