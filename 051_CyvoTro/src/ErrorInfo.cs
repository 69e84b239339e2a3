/*
 * Carries an error message, a flag saying whether to go back, and an associated Type.
 */
using System;
using CyvoTro;


namespace CyvoTro
{
    public class ErrorInfo
    {
        
        public ErrorInfo(String msg, bool gb, Type tp)
        {
            message = msg;
            goBack = gb;
            type = tp;
            
        }

          /// <summary>
          /// Leaves type at its default, null.
          /// </summary>
          public ErrorInfo(String msg, bool gb)
        {
            message = msg;
            goBack = gb;
          
            
        }
        
        public string message{set;get;}
        public bool goBack { set; get; }
        public Type type { set; get; }
    }
}
