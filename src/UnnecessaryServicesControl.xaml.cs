/*
 * Runs a question wizard about groups of Windows services and turns the answers into which
 * services are selected and marked as needed, shown in the dgUnnecessaryServices grid. The button
 * handler follows one of two paths. On the first, it shows the main window's questions, and
 * control_Closed applies the answers to App.ServicesProblemCollection. On the second, it rebuilds
 * answered entries from the database, GroupData groups them by question category,
 * GenerateQuestionsForServices and GetLastAnswer build questions from those groups, and
 * controlSaved_Closed applies the answers. Both close handlers then refresh the grid, report the
 * selected count to the main window and save the collection through DB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PCSpeedUp.Database;
using PCSpeedUp.Misc;
using PCSpeedUp.Properties;
using PCSpeedUp.Resources;
using PCSpeedUp.Scanners;

namespace PCSpeedUp
{
    public partial class UnnecessaryServicesControl : UserControl
    {
        public List<ServiceProblem> testCollections;
        /// <summary>
        /// Question category to the answered services in it; GroupData fills it, and
        /// GenerateQuestionsForServices and GetLastAnswer read it.
        /// </summary>
        public Dictionary<ServiceCategory, List<ServiceProblem>> dictServiceProblems;
        /// <summary>
        /// Questions for the second path; GenerateQuestionsForServices only adds to an empty list,
        /// so the button handler replaces it before regenerating.
        /// </summary>
        public List<WizardQuery> ListOfQuestions = new List<WizardQuery>();
        /// <summary>
        /// Services rebuilt from the saved rows in the button handler; GroupData groups it and
        /// controlSaved_Closed updates its items.
        /// </summary>
        public List<ServiceProblem> answeredServicesCollection;

        /// <summary>
        /// One wizard question per service category; the close handlers read AnswerQ from these
        /// objects once the wizard, bound to the list through DataContext, has closed.
        /// </summary>
        public class WizardQuery
        {
            public ServiceCategory Category { get; set; }
            public string Question { get; set; }
            public string Note { get; set; }
            public Answer AnswerQ { get; set; }
        }

        /// <summary>
        /// Maps a category to its localized question text; a category with no case here, such as
        /// NONE, gives an empty string.
        /// </summary>
        public String GetQuestion(ServiceCategory category)
        {
            switch (category)
            {
                case ServiceCategory.Indexes:
                    return MessagesLangs.ServiceIndexes;
                case ServiceCategory.ShareFiles:
                    return MessagesLangs.ServiceShareFiles;
                case ServiceCategory.LocalArea:
                    return MessagesLangs.ServiceLocalArea;
                case ServiceCategory.Printer:
                    return MessagesLangs.ServicePrinter;
                case ServiceCategory.RemoteDesktop:
                    return MessagesLangs.ServiceRemoteDesktop;
                case ServiceCategory.ScheduledTasks:
                    return MessagesLangs.ServiceScheduledTasks;
                case ServiceCategory.Telnet:
                    return MessagesLangs.ServiceTelnet;
                case ServiceCategory.UserAccount:
                    return MessagesLangs.ServiceUserAccount;
                case ServiceCategory.Offline:
                    return MessagesLangs.ServiceOffline;
                case ServiceCategory.Firewall:
                    return MessagesLangs.ServiceFirewall;
                case ServiceCategory.Fax:
                    return MessagesLangs.Fax;
                case ServiceCategory.ParentControl:
                    return MessagesLangs.ParentalControl;
                case ServiceCategory.SmartCard:
                    return MessagesLangs.SmartCard;
                case ServiceCategory.VMachine:
                    return MessagesLangs.VirtualMachine;
                case ServiceCategory.DiagnosticsTracking:
                    return MessagesLangs.DiagnosticsTracking;
            }
            return string.Empty;
        }

        public UnnecessaryServicesControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Builds the wizard window up front, then shows it with one of two question lists, or not
        /// at all when neither has questions; any exception, including a failed enum parse, is
        /// logged and ends the click.
        /// </summary>
        private void btnWizard_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                wizardControl wizard = new wizardControl(WindowType.Services);
                App.MainWindow.GenerateQuestionsForServices();
                // The first path is taken only while App.ServiceAnsweredChecker is false; the else
                // branch sets it to true and nothing here resets it, so every later click takes
                // the second path.
                if (App.MainWindow.ListOfQuestions.Count > 0 && !App.ServiceAnsweredChecker)
                {
                    App.ServiceAnsweredChecker = false;
                    wizard.DataContext = App.MainWindow.ListOfQuestions;
                    wizard.Closed += control_Closed;
                    wizard.Show();
                }
                else
                {
                    answeredServicesCollection = new List<ServiceProblem>();
                    App.ServiceAnsweredChecker = true;
                    // Rebuilds state from saved rows of kind "SERVICE" whose Description contains
                    // "ANSWERED", and empties the shared collection so controlSaved_Closed can
                    // refill it with just the changed services.
                    var listAnsweredQuestion =
                        DB.LoadRegistryProblems("SERVICE", null)
                        .Where(serviceItem => serviceItem.Description.Contains("ANSWERED")).ToList();
                    App.ServicesProblemCollection.Clear();
                    if (listAnsweredQuestion.Count > 0)
                    {
                        foreach (RegistryProblem serviceItem in listAnsweredQuestion)
                        {
                            // A four-part Description carries IsNeeded, question category and
                            // safety level in parts 1 to 3; a part 1 that is not a bool leaves
                            // IsNeeded null, and an unknown enum name throws.
                            String[] potentialSaving = serviceItem.Description.Split(';');
                            if (potentialSaving.Length == 4)
                            {
                                Boolean val;
                                bool? conv = (Boolean.TryParse(potentialSaving[1], out val)) ? val : (bool?)null;
                                answeredServicesCollection.Add(new ServiceProblem
                                {
                                    Description = serviceItem.Description,
                                    KeyName = serviceItem.KeyName,
                                    ValueName = serviceItem.ValueName,
                                    ValueKind = serviceItem.ValueKind,
                                    Action = serviceItem.Action,
                                    Value = serviceItem.Value,
                                    OldValue = serviceItem.OldValue,
                                    Category = serviceItem.Category,
                                    IsNeeded = conv,
                                    SafetyLevel = (LevelSafety)Enum.Parse(typeof(LevelSafety), potentialSaving[3], true),
                                    QuestionCategory = (ServiceCategory)Enum.Parse(typeof(ServiceCategory), potentialSaving[2], true),
                                });
                            }
                            else if (potentialSaving.Length == 1)
                            {
                                answeredServicesCollection.Add(WindowsServicesScanner.CheckCategory(serviceItem));
                            }
                        }
                    }
                    // Reset and regrouping must come before GenerateQuestionsForServices, which
                    // reads dictServiceProblems and skips filling a list that is not empty.
                    ListOfQuestions = new List<WizardQuery>();
                    GroupData();
                    GenerateQuestionsForServices();
                    if (ListOfQuestions.Count > 0)
                    {
                        wizard.DataContext = ListOfQuestions;
                        wizard.Closed += controlSaved_Closed;
                        wizard.Show();
                    }
                    else if (App.MainWindow.ListOfQuestions.Count > 0)
                    {
                        wizard.DataContext = App.MainWindow.ListOfQuestions;
                        wizard.Closed += controlSaved_Closed;
                        wizard.Show();
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Adds one question per grouped category except NONE, each with its question text and the
        /// answer implied by saved state; it does nothing when questions exist already or no groups
        /// were built.
        /// </summary>
        public void GenerateQuestionsForServices()
        {
            try
            {
                if (ListOfQuestions.Count == 0 && dictServiceProblems != null && dictServiceProblems.Count > 0)
                {
                    foreach (var service in dictServiceProblems)
                    {
                        if (service.Key != ServiceCategory.NONE)
                        {
                            ListOfQuestions.Add(new WizardQuery
                            {
                                Category = service.Key,
                                Question = GetQuestion(service.Key),
                                AnswerQ = GetLastAnswer(service.Key)
                            });
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Derives a starting answer from the first service in the category: IsNeeded true gives
        /// TRUE, while false or null both give FALSE, so a null is shown as a "no".
        /// </summary>
        public Answer GetLastAnswer(ServiceCategory category)
        {
            try
            {
                if (dictServiceProblems.ContainsKey(category))
                {
                    var listSPContainsCategory = dictServiceProblems[category];
                    // For example, a group whose first entry has IsNeeded null returns
                    // Answer.FALSE, because GetValueOrDefault turns null into false.
                    if (listSPContainsCategory.Count > 0) return (listSPContainsCategory[0].IsNeeded.GetValueOrDefault()) ? Answer.TRUE : Answer.FALSE;
                    return Answer.NONE;
                }
                return Answer.NONE;
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
                return Answer.NONE;
            }
        }

        /// <summary>
        /// Rebuilds dictServiceProblems from answeredServicesCollection, with one list of matching
        /// services for each distinct QuestionCategory; the groups are visited in descending
        /// category order.
        /// </summary>
        public void GroupData()
        {
            try
            {
                dictServiceProblems = new Dictionary<ServiceCategory, List<ServiceProblem>>();
                var queryGrouped = from ServicesCategory in answeredServicesCollection
                                   group ServicesCategory by ServicesCategory.QuestionCategory into categoryG
                                   orderby categoryG.Key descending
                                   select new ServiceProblem
                                   {
                                       QuestionCategory = categoryG.Key,
                                   };

                if (queryGrouped != null)
                {
                    foreach (ServiceProblem groupCat in queryGrouped)
                    {
                        var listServiceProblem = new List<ServiceProblem>();
                        // Each group's members are filtered again from the whole collection by
                        // category, so a list holds every service of that category.
                        listServiceProblem = (from cat in answeredServicesCollection
                                              where cat.QuestionCategory ==
                                                    groupCat.QuestionCategory
                                              select cat).ToList();
                        if (listServiceProblem.Count > 0)
                            dictServiceProblems.Add(groupCat.QuestionCategory, listServiceProblem);
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Applies the second path's answers: only answered questions (not NONE or SKIP) can change
        /// a service, and only services whose IsNeeded disagrees with the answer, or is null, are
        /// changed and collected.
        /// </summary>
        void controlSaved_Closed(object sender, EventArgs e)
        {
            try
            {
                if (((wizardControl)sender).DialogResult.GetValueOrDefault() && ((wizardControl)sender).DialogResult.HasValue)
                {
                    foreach (WizardQuery queryItem in ListOfQuestions)
                    {
                        foreach (ServiceProblem serviceItem in answeredServicesCollection)
                        {
                            if (queryItem.Category == serviceItem.QuestionCategory &&
                                queryItem.AnswerQ != Answer.NONE &&
                                queryItem.AnswerQ != Answer.SKIP)
                            {
                                // Either branch ends with IsNeeded equal to (answer is TRUE):
                                // flipping a non-null value that disagreed gives that result.
                                // Example: IsNeeded false and answer TRUE makes it selected,
                                // IsNeeded true, Value restored to OldValue, and added; IsNeeded
                                // true with answer TRUE is left out.
                                if (serviceItem.IsNeeded != (queryItem.AnswerQ == Answer.TRUE) || serviceItem.IsNeeded == null)
                                {
                                    serviceItem.IsSelected = true;
                                    if (serviceItem.IsNeeded != null)
                                        serviceItem.IsNeeded = !serviceItem.IsNeeded;
                                    else serviceItem.IsNeeded = (queryItem.AnswerQ == Answer.TRUE);
                                    if (serviceItem.IsNeeded.GetValueOrDefault() && serviceItem.IsNeeded.HasValue)
                                        serviceItem.Value = serviceItem.OldValue;

                                    // App.ServicesProblemCollection was cleared in the button
                                    // handler, so after this loop it holds only the services this
                                    // wizard run changed.
                                    App.ServicesProblemCollection.Add(serviceItem);
                                }
                            }
                        }
                    }
                    // The grid shows the text after the last backslash of KeyName, e.g. "A\B\C"
                    // shows "C" and a key without a backslash is shown whole; IsNeeded null shows
                    // "?", true the Yes text and false the No text.
                    var convertToPresForm =
                        App.ServicesProblemCollection.Select(serviceQ => new PresentationService
                        {
                            Name = serviceQ.KeyName.Remove(0, serviceQ.KeyName.LastIndexOf(@"\") + 1),
                            IsNeeded = (!serviceQ.IsNeeded.HasValue) ? "?" : (serviceQ.IsNeeded.GetValueOrDefault() && serviceQ.IsNeeded.HasValue) ? StringLangs.YesBtnText : StringLangs.NoBtnText,
                        });
                    dgUnnecessaryServices.ItemsSource = convertToPresForm.ToList();
                    // The main window gets the number of selected services, and the whole
                    // collection is saved; both steps run after the grid update.
                    App.MainWindow.UpdateResultAfterWizard(App.ServicesProblemCollection.Count(service => service.IsSelected));
                    DB.UpdateUnnecessaryService(App.ServicesProblemCollection);
                }

            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

        /// <summary>
        /// Applies the first path's answers from the main window's questions to every shared
        /// service in the same category; nothing changes unless the wizard closed with a true
        /// DialogResult.
        /// </summary>
        void control_Closed(object sender, EventArgs e)
        {
            try
            {
                if (((wizardControl)sender).DialogResult.GetValueOrDefault() && ((wizardControl)sender).DialogResult.HasValue)
                {
                    foreach (WizardQuery queryItem in App.MainWindow.ListOfQuestions)
                    {
                        foreach (ServiceProblem serviceItem in App.ServicesProblemCollection)
                        {
                            if (queryItem.Category == serviceItem.QuestionCategory)
                            {
                                // For Firewall a TRUE answer selects the service and marks it not
                                // needed, the reverse of the other categories; SKIP, FALSE and
                                // NONE all leave it unselected and needed.
                                if (queryItem.Category == ServiceCategory.Firewall)
                                {
                                    serviceItem.IsNeeded = queryItem.AnswerQ == Answer.SKIP ? true : queryItem.AnswerQ == Answer.TRUE ? false : true;
                                    serviceItem.IsSelected = queryItem.AnswerQ == Answer.SKIP ? false : queryItem.AnswerQ == Answer.TRUE ? true : false;
                                }
                                else if (queryItem.AnswerQ == Answer.SKIP)
                                {
                                    // On SKIP, a CheckRisk service whose OldValue is not 3 is
                                    // still set to Value 3, selected and marked not needed; one
                                    // already at 3, and any other safety level, is unselected with
                                    // IsNeeded null, meaning undecided.
                                    if (serviceItem.SafetyLevel == LevelSafety.CheckRisk)
                                    {
                                        if (Convert.ToInt32(serviceItem.OldValue) == 3)
                                        {
                                            serviceItem.IsSelected = false;
                                            serviceItem.IsNeeded = null;
                                        }
                                        else
                                        {
                                            serviceItem.Value = 3;
                                            serviceItem.IsSelected = true;
                                            serviceItem.IsNeeded = false;
                                        }
                                    }
                                    else
                                    {
                                        serviceItem.IsSelected = false;
                                        serviceItem.IsNeeded = null;
                                    }

                                }
                                else if (queryItem.AnswerQ == Answer.NONE)
                                {
                                    if (serviceItem.SafetyLevel == LevelSafety.CheckRisk)
                                    {
                                        if (Convert.ToInt32(serviceItem.OldValue) == 3)
                                        {
                                            serviceItem.IsSelected = false;
                                            serviceItem.IsNeeded = true;
                                        }
                                        else
                                        {
                                            serviceItem.Value = 3;
                                            serviceItem.IsSelected = true;
                                            serviceItem.IsNeeded = false;
                                        }
                                    }
                                    else
                                    {
                                        serviceItem.IsSelected = false;
                                        serviceItem.IsNeeded = true;
                                    }
                                }
                                else
                                {
                                    // TRUE keeps the service (unselected, needed); FALSE selects
                                    // it and marks it not needed.
                                    serviceItem.IsSelected = queryItem.AnswerQ == Answer.TRUE ? false : true;
                                    serviceItem.IsNeeded = !serviceItem.IsSelected;
                                }
                            }
                            else if (serviceItem.QuestionCategory == ServiceCategory.NONE) 
                            {
                                serviceItem.IsSelected = true;
                                serviceItem.IsNeeded = false;
                            }
                        }
                    }
                    // The grid rows, the count of selected services sent to the main window, and
                    // the saved collection are built the same way as in controlSaved_Closed.
                    var convertToPresForm =
                       App.ServicesProblemCollection.Select(serviceQ => new PresentationService
                       {
                           Name = serviceQ.KeyName.Remove(0, serviceQ.KeyName.LastIndexOf(@"\") + 1),
                           IsNeeded = (!serviceQ.IsNeeded.HasValue) ? "?" : (serviceQ.IsNeeded.GetValueOrDefault() && serviceQ.IsNeeded.HasValue) ? StringLangs.YesBtnText : StringLangs.NoBtnText,
                       });
                    dgUnnecessaryServices.ItemsSource = convertToPresForm.ToList();
                    App.MainWindow.UpdateResultAfterWizard(App.ServicesProblemCollection.Count(service => service.IsSelected));
                    DB.UpdateUnnecessaryService(App.ServicesProblemCollection);
                }
            }
            catch (Exception ex)
            {
                Logger.Instance.LogAndReportException(ex);
            }
        }

    }


}
