/*
 * Exception for bond-record failures whose message always begins with "CoupException: ", so "x"
 * becomes "CoupException: x".
 */
using System;

namespace Lanralin.FinMath.Bond
{
    public class CoupException : Exception
    {
        public CoupException() : base("CoupException: no details") { }
        public CoupException(string message) : base(String.Format("CoupException: {0}", message)) { }
    }
}
