/*
 * Holds a public request counter and an associated Type as mutable fields.
 */
using CyvoTro;
using System;
namespace CyvoTro
{
    public class TrackRequest
    {
       
       
        public int requestCounter;
        public Type type;

        public TrackRequest()
        {

        }
    }
}
