/*
 * Base for transfer objects; its constructor tags each instance with a fixed prefix plus the
 * runtime class name.
 */
using System;

namespace DALVERO
{
    public class DTO
    {

        public String class_ { get; set; }

        public DTO()
        {
            this.class_ = "com.branovia.finder.core.v1.dto." + this.GetType().Name;
        }
    }
}
