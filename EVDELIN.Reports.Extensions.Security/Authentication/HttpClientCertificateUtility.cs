/*
 * Pulls name parts out of a client certificate's subject string. GetCommonName finds the
 * comma-separated field that begins with "CN=", after trimming spaces. GetFirstName and
 * GetLastName split that value on dots.
 */
using System;
using System.Collections.Generic;
using System.Web;

namespace EVDELIN.Reports.Extensions.Security.Authentication
{
    public static class HttpClientCertificateUtility
    {
        /// <summary>
        /// Extracts the subject name from the client certificate
        /// </summary>
        /// <param name="httpClientCertificate">The client certificate.</param>
        /// <returns>A string containing subject name.</returns>
        public static string GetCommonName(HttpClientCertificate httpClientCertificate)
        {
            // For the subject "O=unit, CN=first.last" the fields are "O=unit" and "
            // CN=first.last".
            string[] subjectFields = httpClientCertificate.Subject.Split(',');

            foreach (string subjectField in subjectFields)
            {
                if (subjectField.Trim().StartsWith("CN="))
                {
                    // Drops the three-character "CN=" prefix, giving "first.last" in the example
                    // above.
                    return subjectField.Trim().Remove(0, 3);
                }
            }

            // Returned when no field starts with "CN=".
            return string.Empty;
        }

        public static string GetFirstName(HttpClientCertificate httpClientCertificate)
        {
            string cn = GetCommonName(httpClientCertificate);

            // Split always yields at least one element, so an empty common name gives an empty
            // first name.
            string[] names = cn.Split('.');

            if (names.Length > 0)
            {
                return names[0];
            }

            return string.Empty;
        }

        public static string GetLastName(HttpClientCertificate httpClientCertificate)
        {
            string cn = GetCommonName(httpClientCertificate);

            string[] names = cn.Split('.');

            // A name without a dot has only one part, so the last name is empty.
            if (names.Length > 1)
            {
                return names[1];
            }

            return string.Empty;
        }

    }
}
