/*
 * Holds a scheduler user's email, user name and numeric id; the default constructor gives an empty
 * email and id -1.
 */
namespace PriraTix.JalsaBex.Addins.Common.Scheduler
{
    public class SchedulerUser
    {
        public SchedulerUser()
        {
            Email = string.Empty;
            Id = -1;
        }

        public SchedulerUser(string name, int id)
        {
            Email = name;
            Id = id;
        }

        public string Email { get; set; }

        public string UserName { get; set; }

        public int Id { get; set; }
    }
}
