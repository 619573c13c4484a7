using System.Data;
using System.Windows.Forms;

namespace AutoUpdate2
{
    /// <summary>
    /// Lists the users and applications connected to the POS database. Retry tells the caller to
    /// ask the database again; Cancel tells it to give up.
    /// </summary>
    public partial class DisplayConnectedUser : Form
    {
        public DisplayConnectedUser(DataTable connectedUsers)
        {
            InitializeComponent();

            dgvConnectedUsers.DataSource = connectedUsers;
        }
    }
}
