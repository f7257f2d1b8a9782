/*
 * Message carrying a session ID, a session flag, a study index and a dictionary of new user data
 * values.
 */
namespace MIREVEX.Mediator
{
    using System;
    using System.Collections.Generic;

    public class OnUserDataChangedCommand : CommandObject
    {
        public Guid SessionID;
        public bool IsSession;
        public int StudyIndex;
        public Dictionary<string, string> NewUserData;

        public OnUserDataChangedCommand(Guid sessionID, bool isSession, Dictionary<string, string> newUserData, int studyIndex)
        {
            this.SessionID = sessionID;
            this.IsSession = isSession;
            // The dictionary is stored by reference, so later changes by the sender are visible to
            // receivers on other threads.
            this.NewUserData = newUserData;
            this.StudyIndex = studyIndex;
        }
    }
}
