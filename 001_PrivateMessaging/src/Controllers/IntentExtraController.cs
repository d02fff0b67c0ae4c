/*
 * Reads typed extras from an Intent and returns a fallback instead of throwing when the intent has
 * no extras bundle or the read fails. The fallbacks are null for string arrays, 0 for ints and an
 * empty string for strings.
 */
using System;
using System.Text;
using Android.Content;

namespace PrivateMessaging.Controllers
{
    public class IntentExtraController
    {
        public string[] getStringArray(Intent intent , string id)
        {
            string[] param = null;
            try
            {
                param = intent.Extras.GetStringArray(id);
            }
            catch (Exception ex) { }

            return param;
        }

        public int getInt(Intent intent, string id)
        {
            int param = 0;
            try
            {
                // A stored 0 and a missing key both come back as 0.
                param = intent.Extras.GetInt(id, 0);
            }
            catch (Exception ex) { }

            return param;
        }

        public string getString(Intent intent, string id)
        {
            string param = "";
            try
            {
                param = intent.Extras.GetString(id, "");
            }
            catch (Exception ex) { }

            return param;
        }
    }
}
