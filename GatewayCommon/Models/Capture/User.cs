/*
 * Typed shape of the user object nested in Token.user, covering its profile display settings and
 * its group rights down to single action identifiers. Json.NET fills these arrays from the token
 * reply, and GetToken reads none of them.
 */
namespace GatewayCommon.Models.Capture
{
    public class User
    {
        public string type { get; set; }
        public string id { get; set; }
        public string login { get; set; }
        /// <summary>
        /// Holds whatever the server puts in the password field of the reply.
        /// </summary>
        public string password { get; set; }
        public Group[] groups { get; set; }
        public Profil profil { get; set; }
        public bool system { get; set; }
    }

    public class Profil
    {
        public Warningdisplaylist[] warningDisplayList { get; set; }
        public Userdisplaychoicelist[] userDisplayChoiceList { get; set; }
        public Doctypedisplay[] docTypeDisplays { get; set; }
        /// <summary>
        /// agreements, pageRights and buyerRights are left as object arrays, so their entries
        /// arrive untyped.
        /// </summary>
        public object[] agreements { get; set; }
    }

    public class Warningdisplaylist
    {
        public string popupID { get; set; }
        public bool hide { get; set; }
    }

    public class Userdisplaychoicelist
    {
        public string type { get; set; }
        public string key { get; set; }
        public bool value { get; set; }
    }

    public class Doctypedisplay
    {
        public string idType { get; set; }
        public Customdisplay[] customDisplays { get; set; }
    }

    public class Customdisplay
    {
        public string displayType { get; set; }
        public Index[] indexes { get; set; }
    }

    public class Index
    {
        public string type { get; set; }
        /// <summary>
        /// size is a float, so it also accepts fractional JSON numbers.
        /// </summary>
        public float size { get; set; }
        public int order { get; set; }
        public string indexID { get; set; }
    }

    public class Group
    {
        public string id { get; set; }
        public string name { get; set; }
        public bool system { get; set; }
        public object[] pageRights { get; set; }
        public object[] buyerRights { get; set; }
        public Actionright[] actionRights { get; set; }
    }

    public class Actionright
    {
        public string identifier { get; set; }
    }
}
