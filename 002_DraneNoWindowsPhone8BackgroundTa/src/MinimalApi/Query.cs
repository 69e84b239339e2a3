/*
 * A named string-to-string dictionary with no members of its own, so it behaves exactly like its
 * base.
 */
using System;
using System.Collections.Generic;
using DraneNo.WindowsPhone8.Model.Models;
using DraneNo.WindowsPhone8.Model.REST;

namespace DraneNo.WindowsPhone8.BackgroundTask.MinimalApi
{
    public class Query : Dictionary<String, String>
    {

    }
}
