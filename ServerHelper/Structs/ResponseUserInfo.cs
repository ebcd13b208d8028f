/*
 * Carries a user's profile on top of ResponseBase: account and user ids, email, a numeric uid and
 * role, quota and used as 64-bit counts, and integer switches for link sharing, local quota and
 * ne_manage. bIsAdmin is a plain public field without DataMember, so it is set in code rather than
 * read from JSON.
 */
using System.Runtime.Serialization;

namespace ServerHelper.Structs
{
    [DataContract]
    public class ResponseUserInfo : ResponseBase
    {
        public ResponseUserInfo()
        {
            Account_id = string.Empty;
            Email = string.Empty;
            Quota = 0;
            Uid = 0;
            Used = 0;
            User_id = string.Empty;
            // Link_sharing_enable and Use_local_quota start at 1 while Role and ne_manage start at
            // 0, so a new object reports both switches as on.
            Link_sharing_enable = 1;
            Use_local_quota = 1;
            Role = 0;
            ne_manage = 0;
            bIsAdmin = false;
        }

        [DataMember(Name="account_id")]
        public string Account_id { get; set; }

        [DataMember(Name="email")]
        public string Email { get; set; }

        /// <summary>
        /// Quota and Used are long, so values above int's 2,147,483,647, such as 10,737,418,240,
        /// still fit.
        /// </summary>
        [DataMember(Name="quota")]
        public long Quota { get; set; }

        [DataMember(Name="uid")]
        public int Uid { get; set; }

        [DataMember(Name="used")]
        public long Used { get; set; }

        [DataMember(Name="user_id")]
        public string User_id { get; set; }

        [DataMember(Name="link_sharing_enable")]
        public int Link_sharing_enable { get; set; }

        [DataMember(Name="use_local_quota")]
        public int Use_local_quota { get; set; }

        [DataMember(Name="role")]
        public int Role { get; set; }

        [DataMember(Name="ne_manage")]
        public int ne_manage { get; set; }

        public bool bIsAdmin;  
    }
}
