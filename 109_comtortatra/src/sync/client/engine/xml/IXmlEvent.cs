/*
 * Declares callbacks for XML parse events: element start with its attributes, element end, and
 * text data.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace com.tortatra.sync.client.engine.xml
{
    public interface IXmlEvent
    {
        void startElement(String a_Name, IDictionary a_Attributes);
        void endElement(String a_Name);
        void dataElement(String a_Data);
    }
}
