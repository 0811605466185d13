using System;
using System.Collections.Generic;
using System.Text;
using System.Data;
using System.Data.SqlClient;
using System.Web.Security;
using EVDELIN.Framework.Logging;


namespace EVDELIN.Reports.Extensions.Security.Authorization
{
    /// <summary>
    /// SecurityProvider implementation for DNN.
    /// </summary>
    public class DNNSecurityProvider : ISecurityProvider
    {

        #region Constructors and Destructors

        public DNNSecurityProvider()
        {
        }

        #endregion

        #region Private Fields (3) 

        private static readonly string everyoneRoleName = "Everyone";

        private string connectionString;
        private string dnnObjectQualifier;

        #endregion Private Fields 

        #region Public Properties (2) 

        public string ConnectionString
        {
            get { return connectionString; }
            set { connectionString = value; }
        }

        public string DnnObjectQualifier
        {
            get { return dnnObjectQualifier; }
            set { dnnObjectQualifier = value; }
        }

        #endregion Public Properties 

        #region Public Methods (5) 

        /// <summary>
        /// Determine if the given principal name is a valid role or user name.
        /// </summary>
        /// <param name="principalName">The roleName or userName to evaluate.</param>
        /// <returns>Returns True if valid, False if invalid.</returns>
        public bool IsValidPrincipalName(string principalName)
        {
            // "Everyone" matches ignoring case and is never looked up in the database.
            if (String.Compare(principalName, everyoneRoleName, true) == 0) return true;

            // Roles are checked first; the user table is queried only when no role matches, so
            // this costs up to two round trips.
            bool success = RoleExists(principalName);
            if (!success)
            {
                success = UsernameExists(principalName);
            }

            return success;

        }

        /// <summary>
        /// Checks if the given username and password are valid credentials.
        /// </summary>
        /// <param name="userName">The username to evaluate.</param>
        /// <param name="password">The password associated with the username</param>
        /// <param name="authority">The authority scheme used to request validation.</param>
        /// <returns>Returns True if the credentials are authentic, False otherwise.</returns>
        public bool IsValidCredentials(string userName, string password, string authority)
        {
            //ClientCertificate authority requests do not provide a password
            if (String.Compare(authority, "ClientCertificate", true) == 0)
                return UsernameExists(userName);

            // Any other authority, including null, is validated with the password through
            // Membership.
            return IsValidCredentials(userName, password);

        }

        /// <summary>
        /// Lists the roles associated with a given user, as well a "Everyone" role.
        /// </summary>
        /// <param name="userName">The username to query.</param>
        /// <returns>Returns a string array of Roles</returns>
        public string[] ListRoles(string userName)
        {
            List<string> roles = new List<string>();

            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("SELECT ");
            // Role names take the form "PortalId.RoleName", e.g. portal 0 and role "Editors" give
            // "0.Editors"; RoleExists builds the same form, so principal names must use it.
            sql.AppendFormat("	CAST(dbo.{0}Roles.PortalId AS VARCHAR(20)) + '.' + dbo.{0}Roles.RoleName AS RoleName ", this.DnnObjectQualifier);
            sql.AppendFormat("FROM  ");
            // DnnObjectQualifier is prepended to every table name, e.g. "dnn_" gives
            // dbo.dnn_Users.
            sql.AppendFormat("	dbo.{0}UserRoles ", this.DnnObjectQualifier);
            sql.AppendFormat("	INNER JOIN dbo.{0}Users ON dbo.{0}UserRoles.UserId = dbo.{0}Users.UserId ", this.DnnObjectQualifier);
            sql.AppendFormat("	INNER JOIN dbo.{0}Roles ON dbo.{0}UserRoles.RoleId = dbo.{0}Roles.RoleId ", this.DnnObjectQualifier);
            sql.AppendFormat("WHERE ");
            sql.AppendFormat("	dbo.{0}Users.Username = @Username ", this.DnnObjectQualifier);
            // Only memberships current at the database server's time count; a null EffectiveDate
            // or ExpiryDate leaves that side unbounded.
            sql.AppendFormat("	AND (dbo.{0}UserRoles.EffectiveDate <= GETDATE() OR dbo.{0}UserRoles.EffectiveDate IS NULL) ", this.DnnObjectQualifier);
            sql.AppendFormat("	AND (dbo.{0}UserRoles.ExpiryDate >= GETDATE() OR dbo.{0}UserRoles.ExpiryDate IS NULL);", this.DnnObjectQualifier);
            string commandText = sql.ToString();

            // The using block closes the connection even when the query throws.
            using (SqlConnection cn = new SqlConnection(this.connectionString))
            {
                SqlCommand cmd = new SqlCommand(commandText, cn);
                cmd.Parameters.AddWithValue("@Username", userName);
                cn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        roles.Add(reader.GetString(reader.GetOrdinal("RoleName")));
                    }
                    reader.Close();
                }
                cn.Close();
            }

            // "Everyone" is appended after the query, so even a user with no rows gets exactly one
            // role.
            roles.Add(everyoneRoleName);
            return roles.ToArray();
        }

        /// <summary>
        /// Lists the Users ID's eligible to administer the Reporting Services site.
        /// </summary>
        /// <returns>Returns a string array of admin Usernames.</returns>
        public string[] ListAdministrators()
        {
            List<string> admins = new List<string>();

            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("SELECT ");
            sql.AppendFormat("	dbo.{0}Users.UserName ", this.DnnObjectQualifier);
            sql.AppendFormat("FROM  ");
            sql.AppendFormat("	dbo.{0}Users ", this.DnnObjectQualifier);
            sql.AppendFormat("WHERE ");
            // Only users with IsSuperUser = 1 count as administrators; none yields an empty array.
            sql.AppendFormat("	dbo.{0}Users.IsSuperUser = 1;", this.DnnObjectQualifier);
            string commandText = sql.ToString();

            using (SqlConnection cn = new SqlConnection(this.connectionString))
            {
                SqlCommand cmd = new SqlCommand(commandText, cn);
                cn.Open();
                using (SqlDataReader reader = cmd.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        admins.Add(reader.GetString(reader.GetOrdinal("UserName")));
                    }
                    reader.Close();
                }
                cn.Close();
            }

            return admins.ToArray();
        }

        #endregion Public Methods

        #region Private Methods (3) 

        /// <summary>
        /// Determines if a role exists in the database.
        /// </summary>
        /// <param name="roleName">The role name to check.</param>
        /// <returns>True if exists, False otherwise.</returns>
        private bool RoleExists(string roleName)
        {
            bool exists = false;

            StringBuilder sql = new StringBuilder();
            sql.AppendFormat("SELECT COUNT(*) FROM ");
            sql.AppendFormat("( ");
            sql.AppendFormat("	SELECT ");
            sql.AppendFormat("	CAST(dbo.{0}Roles.PortalId AS VARCHAR(20)) + '.' + dbo.{0}Roles.RoleName AS RoleName ", this.DnnObjectQualifier);
            sql.AppendFormat("	FROM ");
            sql.AppendFormat("	dbo.{0}Roles ", this.DnnObjectQualifier);
            sql.AppendFormat(") Roles WHERE RoleName = @RoleName;");
            string commandText = sql.ToString();

            using (SqlConnection cn = new SqlConnection(this.connectionString))
            {
                SqlCommand cmd = new SqlCommand(commandText, cn);
                cmd.Parameters.AddWithValue("@RoleName", roleName);
                cn.Open();
                object result = cmd.ExecuteScalar();
                cn.Close();

                if ((result != null) && (result != DBNull.Value))
                {
                    // Any non-zero count means the role exists; a null or DBNull result leaves it
                    // false.
                    exists = int.Parse(result.ToString()) == 0 ? false : true;
                }

            }

            return exists;
        }

        /// <summary>
        /// Determines whether a username exists in the database.
        /// </summary>
        /// <param name="userName">The username to check.</param>
        /// <returns>True if exists, False otherwise.</returns>
        private bool UsernameExists(string userName)
        {
            bool exists = false;


            // Unlike the other queries, this table name has no dbo prefix, so it resolves through
            // the login's default schema.
            string commandText = string.Format("SELECT COUNT(*) FROM {0}Users WHERE Username = @Username;", this.DnnObjectQualifier);

            using (SqlConnection cn = new SqlConnection(this.connectionString))
            {
                SqlCommand cmd = new SqlCommand(commandText, cn);
                cmd.Parameters.AddWithValue("@Username", userName);
                cn.Open();
                object result = cmd.ExecuteScalar();
                cn.Close();

                if ((result != null) && (result != DBNull.Value))
                {
                    exists = int.Parse(result.ToString()) == 0 ? false : true;
                }

            }

            return exists;
        }

        /// <summary>
        /// Checks whether a username and password are valid credentials.
        /// </summary>
        /// <param name="userName">The username to validate.</param>
        /// <param name="password">The password for the user.</param>
        /// <returns>True if validated, False otherwise.</returns>
        private bool IsValidCredentials(string userName, string password)
        {
            bool success = false;

            try
            {
                // This uses the configured default membership provider; an exception is logged as
                // fatal and reported as invalid credentials instead of propagating.
                success = Membership.ValidateUser(userName, password);
            }
            catch (Exception ex)
            {
                Log.Fatal(Log.GetSource(), ex.ToString());
            }

            return success;
        }

        #endregion Private Methods 
    }
}
