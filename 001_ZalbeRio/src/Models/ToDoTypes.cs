/*
 * Kinds of to-do item: Unknown is zero and TimeSlips follows at one.
 */
namespace ZalbeRio.Models
{
    public enum ToDoTypes
    {
        Unknown = 0,
        TimeSlips
    }
}
