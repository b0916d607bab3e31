/*
 * Bundles a string code, a string message and any data object, all settable.
 */
using System;

namespace MiveNex.Util
{
    public class ResponeEntity
    {
        public ResponeEntity()
        {
        }

        public String code { get; set; }
        public String message { get; set; }
        public object data { get; set; }
    }
}
