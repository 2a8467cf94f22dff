/*
 * Maps rows given as object lists into Users records, reading the columns by position in the order
 * Id, User, Password, ProfilsJSon.
 */
using System;
using System.Collections.Generic;

namespace Gallanex
{
    public class UserSrv
    {
        private string AesKey
        {
            get { return SecurityAes.nEYuiU46dk(1332); }
        }
        private Users UserFromDataRow(List<object> dataRow)
        {
            Users oUsers = new Users();
            try
            {
                // i advances after each read, so a row needs at least four values in that order;
                // extra values are ignored.
                int i = 0;
                oUsers.Id = Convert.ToInt64(dataRow[i++]);
                oUsers.User = Convert.ToString(dataRow[i++]);
                oUsers.Password = Convert.ToString(dataRow[i++]);
                oUsers.ProfilsJSon = Convert.ToString(dataRow[i++]);
            }
            catch (Exception ex)
            {
                // A conversion or index failure is rethrown with a fixed prefix plus the original
                // message.
                throw new Exception(SecurityAes.nEYuiU46dk(16838) + ex.Message);
            }
            return oUsers;
        }
        private List<Users> UsersFromDataRows(List<List<object>> data)
        {
            List<Users> lstUsers = new List<Users>();
            try
            {
                // A failure on any row aborts the whole conversion, and the catch below wraps it
                // again, so the two prefixes stack.
                foreach (List<object> oItem in data)
                {
                    lstUsers.Add(UserFromDataRow(oItem));
                }
            }
            catch (Exception ex)
            {
                throw new Exception(SecurityAes.nEYuiU46dk(16912) + ex.Message);
            }
            return lstUsers;
        }
    }
}
