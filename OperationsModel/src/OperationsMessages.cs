/*
 * Holds one shared list of operation messages; Clear replaces it with an empty list, and Add
 * appends.
 */
using System.Collections.Generic;

namespace Operations.Model
{
    public static class OperationsMessages
    {

        public static void Clear()
        {
            Messages = new List<string>();
        }

        public static void Add(string message)
        {
            Messages.Add(message);
        }

        public static List<string> Messages = new List<string>();
    }
}
