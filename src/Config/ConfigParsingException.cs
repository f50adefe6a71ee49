/*
 * Exception carrying only a message, which it passes unchanged to Exception.
 */
using FMSLib.Models;
using System;

namespace FMSConfig.Config
{
    public class ConfigParsingException : Exception
    {
        public ConfigParsingException(string msg) : base(msg)
        {
        }
    }
}
