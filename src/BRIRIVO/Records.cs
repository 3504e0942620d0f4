/*
 * Groups six Score fields: the best results at several scopes plus the last attempt.
 */
namespace BRIRIVO
{
    public class Records
    {
        public Score PersonalBest;
        public Score SessionBest;
        public Score WorldRecord;
        public Score PartyRecord;
        public Score FriendsRecord;

        public Score LastAttempt;
    }
}
