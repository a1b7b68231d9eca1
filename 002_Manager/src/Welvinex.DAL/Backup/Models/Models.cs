namespace Welvinex.DAL.Backup.Models
{
    // The backup models namespace, imported by the Manager's service client.
}
