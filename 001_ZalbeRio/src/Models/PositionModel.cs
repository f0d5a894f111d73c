/*
 * Same Guid and title pair as Position, with expanded auto-property syntax.
 */
using System;

namespace ZalbeRio.Models
{
    public class PositionModel
    {
        public Guid Id
        {
            get;
            set;
        }

        public string Title
        {
            get;
            set;
        }
    }
}
