/*
 * Stores a cookie, element ID and value so that a parameterless method can later pass them to
 * svif.WriteConfigValueAsUser.
 */
namespace svifNS
{
    class AsyncWriteAsUser
    {
        double cookie;
        int EltNameID;
        string EltValue;
        public AsyncWriteAsUser(double cookie, int EltNameID, string EltValue)
        {
            this.cookie = cookie;
            this.EltNameID = EltNameID;
            this.EltValue = EltValue;
        }

        /// <summary>
        /// Has no parameters and returns void, so it matches the ThreadStart delegate shape.
        /// </summary>
        public void ThreadRun()
        {
            svif.WriteConfigValueAsUser(cookie, EltNameID, EltValue);

        }
    }
}
