/*
 * Serializable record of one log message for error reporting, holding the log text, stack trace,
 * Unity LogType, timestamp, delivery target, an optional screenshot and game-context strings that
 * default to "empty".
 */
using System;

using UnityEngine;

namespace ErrorReporter
{
    [System.Serializable]
    public class ErrorReport : IEquatable<ErrorReport>
    {
        public string logString;
        public string stackTrace;
        public LogType type;
        public DateTime dateTime;

        /// <summary>
        /// Delivery target of the report; the constructor defaults it to Both.
        /// </summary>
        public enum NeedsToBeSendTo { Both, Server, Email }
        public NeedsToBeSendTo needsToBeSendTo;

        /// <summary>
        /// Raw screenshot bytes; the constructor does not set them, so they stay null until
        /// assigned.
        /// </summary>
        public byte[] screenshot;

        public string activeScene = "empty";

        public string dungeonLevel = "empty";
        public string dungeonObjective = "empty";

        public string player = "empty";
        public string playerSkill = "empty";
        public string playerTarget = "empty";
        public string playerInCombat = "empty";

        public string currentCharacter = "empty";
        public string currentCharacterSkill = "empty";
        public string currentCharacterTarget = "empty";

        public ErrorReport(string logString, string stackTrace, LogType type, DateTime dateTime, NeedsToBeSendTo needsToBeSendTo = NeedsToBeSendTo.Both)
        {
            this.logString = logString;
            this.stackTrace = stackTrace;
            this.type = type;
            this.dateTime = dateTime;
            this.needsToBeSendTo = needsToBeSendTo;
        }

        /// <summary>
        /// Equality ignores the target, screenshot and context fields: two reports match when
        /// message, stack trace, type and timestamp are equal, with strings compared by value.
        /// </summary>
        public bool Equals(ErrorReport other)
        {
            return other.logString == logString && other.stackTrace == stackTrace && other.type == type && other.dateTime == dateTime;
        }
    }
}
