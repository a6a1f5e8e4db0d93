using System.Runtime.Serialization;

namespace PrilelixSyncClientLib
{
    //Data Persist Interface - this class must correspond to both WCF's JSON translation interface and the information persisted in the database
    [DataContract]
    public class PrilelixUserInfo
    {
        //The following are bound to the PrilelixUserTable
        [DataMember]
        public string m_UserGUID;
        [DataMember]
        public string m_RegionGUID;
        [DataMember]
        public string m_UserName;
        [DataMember]
        public string m_FullName;
        [DataMember]
        public string m_Description;
        [DataMember]
        public string m_PhoneNo;
        [DataMember]
        public string m_Email;
        [DataMember]
        public string m_CustomInfo1;
        [DataMember]
        public string m_CustomInfo2;
        [DataMember]
        public string m_CustomInfo3;
        [DataMember]
        public string m_DeleteInfo;
        [DataMember]
        public int m_Privilege;
        [DataMember]
        public bool m_bDeleted;
        [DataMember]
        public bool m_bAccountDisabled;

        //The following are not bound to the PrilelixUserTable
        [DataMember]
        public bool? m_bUserMustChange;
        [DataMember]
        public bool? m_bUserCannotChange;
        [DataMember]
        public int? m_FeatureMask;

    }
}
