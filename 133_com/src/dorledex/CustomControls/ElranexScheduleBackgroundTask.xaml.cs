/*
 * Schedules or removes a periodic background task for each data row, using the platform's
 * scheduled action service. The Data setter reads an action, a task name, a description and two
 * string settings from each row. It reads them by fixed column position when no templates were
 * given, or by column name from the row's template, then calls startBackgroundAgent or
 * removeBackgroundAgent. Templates must be set before Data for the named-column path to run. The
 * parsed values live in instance fields, so startBackgroundAgent reads whatever the current row
 * left there.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Phone.Controls;

using Microsoft.Phone.Scheduler;
using com.prirovel.client.luaj;
using dorledex;

namespace dorledex.CustomControls {

    public partial class ElranexScheduleBackgroundTask : CustomBase {

        private PeriodicTask periodicTask;
        private IDictionary<string, IElranexTableTemplate> templates;
        private IElranexTableRow[] rows;
        private SysUINamedAttributeID[] attributes;
        private int i;

        public ElranexScheduleBackgroundTask() {
            InitializeComponent();
        }

        public override IDictionary<string, IElranexTableTemplate> Templates {
            set { templates = value; }
        }

        public override IElranexTableRow[] Data {
            set {
                rows = value;

                // Without templates, each row's action value decides whether the agent is started
                // or removed.
                if (templates == null) {
                    // Columns are positional: 0 action, 1 task name, 2 description, 3 host, 4
                    // program guide URL.
                    foreach (IElranexTableRow row in rows) {
                        // Action, name and description are reset for every row, but host and guide
                        // URL are not, so a row with nulls there keeps the previous row's values.
                        _action = "Start";
                        _backgroundAgentName = "PriroVel Background Task";
                        _description = "This task updates the program data on PriroVel tiles that have been pinned to Start.";

                        if (row.valueAt(0) != null) { _action = row.valueAt(0).ToString(); }
                        if (row.valueAt(1) != null) { _backgroundAgentName = row.valueAt(1).ToString(); }
                        if (row.valueAt(2) != null) { _description = row.valueAt(2).ToString(); }
                        if (row.valueAt(3) != null) { _host = row.valueAt(3).ToString(); }
                        if (row.valueAt(4) != null) { _urlForProgramGuide = row.valueAt(4).ToString(); }

                        // Only the exact strings Start or start schedule the task; any other
                        // action, such as START or Stop, removes the task that has this row's
                        // name.
                        if (_action == "Start" || _action == "start") {
                            startBackgroundAgent();
                        } else {
                            removeBackgroundAgent(_backgroundAgentName);
                        }
                    }
                } else {
                    attributes = templates["default"].columns();
                    foreach (IElranexTableRow row in rows) {
                        string template = row.template();
                        // The row's own template picks the column layout; a template name missing
                        // from the dictionary makes the indexer throw KeyNotFoundException.
                        attributes = templates[template].columns();

                        _action = "Start";
                        _backgroundAgentName = "PriroVel Background Task";
                        _description = "This task updates the program data on PriroVel tiles that have been pinned to Start.";

                        i = 0;
                        // Names are matched case-sensitively and i follows the attribute's
                        // position, so the third attribute reads row.valueAt(2); unknown names and
                        // null values are skipped.
                        foreach (SysUINamedAttributeID attribute in attributes) {
                            if (attribute.Name == "Action" && row.valueAt(i) != null) {
                                _action = row.valueAt(i).ToString();

                            } else if (attribute.Name == "BackgroundTaskName" && row.valueAt(i) != null) {
                                _backgroundAgentName = row.valueAt(i).ToString();

                            } else if (attribute.Name == "Description" && row.valueAt(i) != null) {
                                _description = row.valueAt(i).ToString();

                            } else if (attribute.Name == "Host" && row.valueAt(i) != null) {
                                _host = row.valueAt(i).ToString();

                            } else if (attribute.Name == "UrlForProgramGuide" && row.valueAt(i) != null) {
                                _urlForProgramGuide = row.valueAt(i).ToString();
                            }

                            i++;
                        }

                        if (_action == "Start" || _action == "start") {
                            startBackgroundAgent();
                        } else {
                            removeBackgroundAgent(_backgroundAgentName);
                        }
                    }
                }
            }
        }

        private void removeBackgroundAgent(string name) {
            // Checking Find first means that a name with no scheduled action is left alone.
            if (ScheduledActionService.Find(name) != null) {
                ScheduledActionService.Remove(name);
            }
        }

        private string _action = "Start";
        private string _backgroundAgentName = "PriroVel Background Task";
        private string _description = "This background agent updates the program data on PriroVel tiles that have been pinned to Start.";
        private string _host = "";
        private string _urlForProgramGuide = "";

        private void startBackgroundAgent() {
            // An existing task with the same name is removed first, because adding an action whose
            // name is already scheduled raises InvalidOperationException.
            periodicTask = ScheduledActionService.Find(_backgroundAgentName) as PeriodicTask;
            if (periodicTask != null) {
                removeBackgroundAgent(_backgroundAgentName);
            }

            periodicTask = new PeriodicTask(_backgroundAgentName);
            periodicTask.Description = _description;
            // The task expires fourteen days from now unless a later start call schedules it
            // again.
            periodicTask.ExpirationTime = DateTime.Now.AddDays(14);

            try {
                ScheduledActionService.Add(periodicTask);

            } catch (InvalidOperationException exception) {
                // The disabled case is recognised only by this text in the message; other
                // InvalidOperationExceptions show their own message, and other exception types are
                // not caught.
                if (exception.Message.Contains("BNS Error: The action is disabled")) {
                    MessageBox.Show("Background agents for this application have been disabled by the user.");
                } else {
                    MessageBox.Show("Cannot schedule background agent; message: " + exception.Message);
                }
            }

        }

    }

}
