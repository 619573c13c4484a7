/*
 * Declares, for the partial SelectOptions form, a decimal version constant and two int-backed
 * enums listing the download and folder-copy cases.
 */
using System.Windows.Forms;
using System.Data.SqlClient;
using Ionic.Zip;
using AutoUpdate2.SQL;
using System.Net.NetworkInformation;
using Microsoft.Practices.EnterpriseLibrary.Data.Sql;
using AutoUpdate2.Common;
using System.Transactions;
using Amazon;
using Amazon.S3.Model;
using Amazon.S3;
using Amazon.S3.Transfer;
using AutoUpdate2;

namespace AutoUpdate2
{
    public partial class SelectOptions : Form
    {       
        const decimal AUTO_UPDATE_VERSION = 8.0m;
        
        /// <summary>
        /// Values are explicit, so casts to and from int keep their meaning even if members are
        /// reordered.
        /// </summary>
        enum DownloadCaller : int
        {
            DatabaseUpdate = 0,
            SoftwareList = 1,
            SoftwareUpdate = 2,
            ThirdPartyList = 3,
            ThirdPartyLoose = 4,
            ThirdPartyFull = 5,
        }
        enum CopyFolderCaller : int
        {
            ThirdPartyFilesUpdate=0,
            SoftwareUpdate=1,
        }

    }
}
