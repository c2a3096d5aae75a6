/*
 * Serializable task-list result type that adds nothing to LightWebTaskList.
 */
using System;
using System.Xml.Serialization;

namespace ZenreTix.MobileMail
{
    [Serializable()]
    public class ApGetTaskListResult : LightWebTaskList
    {
    }
}
