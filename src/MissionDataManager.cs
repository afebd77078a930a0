/*
 * Declares mission states and mission types; Default and Cumulative equal zero.
 */
using iBoxDB.LocalServer;

public enum MissionState
{
    Default = 0,
    PriceShown,
    Completed
}

public enum MissionType
{
    Cumulative = 0,
    SingleRun,
    SingleEvent
}
