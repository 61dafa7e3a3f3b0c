/*
 * Empty class whose only member is a constructor that does nothing.
 */
using System;

namespace RenviLix
{
    public class Converter
    {
        public Converter()
        {

        }
    }
}
