/*
 * Plain holder of a message's font style: three style flags plus a name, size and colour kept as
 * unparsed strings.
 */
using System;

namespace LiveSupport
{
    /// <summary>
    /// 消息字体。
    /// </summary>
    public class ChatFont
    {
        public bool Bold;
        public bool Italic;
        public bool Underline;
        public string FontName;
        public string FontSize;
        public string FontColor;
    }
}
