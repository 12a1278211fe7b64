/*
 * Holds a single static, hard-coded project directory path; instances carry no state.
 */
using System;

namespace Telveren
{
    class DevelopEnvironment
    {
        public static String ProjectPath = @"C:\Projekte\VS2013\Telveren\ST7XX\Code\briberen_renridor\briberen\RENRIDOR.App\";


        public DevelopEnvironment()
        { }
    }
}
