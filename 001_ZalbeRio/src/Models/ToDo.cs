using System;

namespace ZalbeRio.Models
{
    /// <summary>
    /// Value is interpreted according to Type.
    /// </summary>
    public class ToDo
    {
        public string Title { get; set; }

        public string Value { get; set; }

        public ToDoTypes Type { get; set; }
    }
}
