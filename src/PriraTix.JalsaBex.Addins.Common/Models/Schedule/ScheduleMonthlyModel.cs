/*
 * Holds the choices for a monthly schedule trigger that a view binds to. It keeps full lists of
 * months, days of the month, weeks of the month and weekdays, each paired with a collection of the
 * items the user has selected. The constructor fills the full lists and attaches CollectionChanged
 * handlers to the selection collections, and those handlers keep each selection consistent. Months
 * always have a "select all" entry that stays in step with the rest, and weekdays have one too
 * when the model is built with an all-items entry. Week-of-month selection, and weekday selection
 * when there is no all-items entry, is held to a single choice. Each handler posts its edit to the
 * current dispatcher at background priority, and paired in-progress flags stop one posted edit
 * from setting off the opposite one; ValidateModel then checks the selections for whichever of the
 * two monthly modes is set.
 */
using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using JalsaBex.Common.Scheduling;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using System.Windows.Threading;

namespace PriraTix.JalsaBex.Addins.Common.Models.Schedule
{
    /// <summary>
    /// Inherits OnPropertyChanged, NotifyOfPropertyChange and OnShowMessage from ViewModel.
    /// </summary>
    public class ScheduleMonthlyModel : ViewModel
    {
        #region Private Fields

        /// <summary>
        /// Mode flags for the two monthly forms. The setters never clear each other, so both can be
        /// true, and ValidateModel then checks both sets of selections.
        /// </summary>
        private bool isMonthlyDaysChecked;
        private bool isMonthlyOnChecked;

        /// <summary>
        /// Each pair below holds every offered item first, then the items the user has picked. The
        /// handlers compare the two with Except to find what is still unselected.
        /// </summary>
        private ObservableCollection<MonthInYearModel> monthsInYear;
        private ObservableCollection<MonthInYearModel> selectedMonthsInYear;

        private ObservableCollection<DayInMonthModel> daysInMonth;
        private ObservableCollection<DayInMonthModel> selectedDaysInMonth;

        private ObservableCollection<WeekOfTheMonthModel> whichWeekOfTheMonth;
        private ObservableCollection<WeekOfTheMonthModel> selectedWhichWeekOfTheMonth;

        private ObservableCollection<DayInWeekModel> daysInWeeks;
        private ObservableCollection<DayInWeekModel> selectedDaysInWeeks;

        /// <summary>
        /// Set only while a posted select-all fill of SelectedDaysInWeeks runs.
        /// HandleDaysInWeeksDeselectSelectAllCheckbox returns early while it is true, so events
        /// raised by the fill do not strip the select-all entry.
        /// </summary>
        private bool selectAllDaysInWeeksInProgress;
        /// <summary>
        /// Set only while a posted removal of the select-all weekday entry runs. The add and clear
        /// paths return early while it is true, so removing just that entry does not clear or
        /// refill the rest of the selection.
        /// </summary>
        private bool deselectAllDaysInWeeksInProgress;

        /// <summary>
        /// Month counterpart of selectAllDaysInWeeksInProgress, set around the posted fill of all
        /// months.
        /// </summary>
        private bool selectAllMonthsInYearInProgress;
        /// <summary>
        /// Month counterpart of deselectAllDaysInWeeksInProgress, set around the posted removal of
        /// the select-all month.
        /// </summary>
        private bool deselectAllMonthsInYearInProgress;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Builds weekdays without a select-all entry, so SelectedDaysInWeeks behaves as a single
        /// choice.
        /// </summary>
        public ScheduleMonthlyModel() : this(false) { }

        /// <summary>
        /// addAllItemsSelector affects only the weekday list. When it is true, a select-all entry
        /// is put first and the selection syncs with it; when it is false, weekdays are a single
        /// choice. Months get a select-all entry either way.
        /// </summary>
        public ScheduleMonthlyModel(bool addAllItemsSelector)
        {
            MonthsInYear = new ObservableCollection<MonthInYearModel>();
            SelectedMonthsInYear = new ObservableCollection<MonthInYearModel>();

            // Position 0 marks the select-all month. ValidateModel drops position 0 before passing
            // month numbers to the validation helper, so only 1 to 12 reach it.
            MonthsInYear.Add(new MonthInYearModel { IsAllSelected = true, Name = Resources.ScheduleWindow_SelectAllMonths, Position = 0, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.AllMonths });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_January, Position = 1, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.January });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_February, Position = 2, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.February });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_March, Position = 3, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.March });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_April, Position = 4, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.April });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_May, Position = 5, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.May });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_June, Position = 6, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.June });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_July, Position = 7, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.July });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_August, Position = 8, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.August });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_September, Position = 9, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.September });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_October, Position = 10, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.October });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_November, Position = 11, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.November });
            MonthsInYear.Add(new MonthInYearModel { Name = Resources.ScheduleWindow_December, Position = 12, MonthsOfTheYear = Microsoft.Win32.TaskScheduler.MonthsOfTheYear.December });

            DaysInMonth = new ObservableCollection<DayInMonthModel>();
            SelectedDaysInMonth = new ObservableCollection<DayInMonthModel>();

            // Offers 1 to 31 for every month. Whether a day exists in a chosen month is only
            // checked later, in ValidateModel.
            for (int i = 1; i <= 31; i++)
            {
                DaysInMonth.Add(new DayInMonthModel { Name = i.ToString(), Number = i });
            }

            // Five choices and no select-all entry; SelectedWhichWeekOfTheMonth is held to one of
            // them.
            WhichWeekOfTheMonth = new ObservableCollection<WeekOfTheMonthModel>()
            {
                new WeekOfTheMonthModel { Name = Resources.ScheduleWindow_First, WhichWeek = Microsoft.Win32.TaskScheduler.WhichWeek.FirstWeek },
                new WeekOfTheMonthModel { Name = Resources.ScheduleWindow_Second, WhichWeek = Microsoft.Win32.TaskScheduler.WhichWeek.SecondWeek },
                new WeekOfTheMonthModel { Name = Resources.ScheduleWindow_Third, WhichWeek = Microsoft.Win32.TaskScheduler.WhichWeek.ThirdWeek },
                new WeekOfTheMonthModel { Name = Resources.ScheduleWindow_Fourth, WhichWeek = Microsoft.Win32.TaskScheduler.WhichWeek.FourthWeek },
                new WeekOfTheMonthModel { Name = Resources.ScheduleWindow_Last, WhichWeek = Microsoft.Win32.TaskScheduler.WhichWeek.LastWeek }
            };

            SelectedWhichWeekOfTheMonth = new ObservableCollection<WeekOfTheMonthModel>();

            DaysInWeeks = new ObservableCollection<DayInWeekModel>();

            // When present, the select-all weekday entry is the first item, ahead of Sunday.
            if (addAllItemsSelector)
            {
                DaysInWeeks.Add(new DayInWeekModel
                {
                    IsAllSelected = true,
                    Name = Resources.ScheduleWindow_SelectAllDays,
                    DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.AllDays

                });
            }

            DaysInWeeks.Add(new DayInWeekModel
            {
                Name = Resources.ScheduleWindow_Sunday,
                DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Sunday
            });

            DaysInWeeks.Add(new DayInWeekModel
            {
                Name = Resources.ScheduleWindow_Monday,
                DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Monday
            });

            DaysInWeeks.Add(new DayInWeekModel
            {

                Name = Resources.ScheduleWindow_Tuesday,
                DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Tuesday
            });

            DaysInWeeks.Add(new DayInWeekModel
            {
                Name = Resources.ScheduleWindow_Wednesday,
                DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Wednesday
            });

            DaysInWeeks.Add(new DayInWeekModel
            {
                Name = Resources.ScheduleWindow_Thursday,
                DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Thursday
            });

            DaysInWeeks.Add(new DayInWeekModel
            {
                Name = Resources.ScheduleWindow_Friday,
                DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Friday
            });

            DaysInWeeks.Add(new DayInWeekModel
            {
                Name = Resources.ScheduleWindow_Saturday,
                DaysOfTheWeek = Microsoft.Win32.TaskScheduler.DaysOfTheWeek.Saturday
            });

            SelectedDaysInWeeks = new ObservableCollection<DayInWeekModel>();

            // The handler must match the list built above. The syncing handlers look up the
            // IsAllSelected entry and add or remove it, and that entry exists only when
            // addAllItemsSelector is true.
            if (addAllItemsSelector)
            {
                SelectedDaysInWeeks.CollectionChanged += SelectedDaysInWeeks_CollectionChanged;
            }
            else
            {
                SelectedDaysInWeeks.CollectionChanged += SelectedDayInWeek_CollectionChanged;
            }

            SelectedMonthsInYear.CollectionChanged += SelectedMonthsInYear_CollectionChanged;
            SelectedWhichWeekOfTheMonth.CollectionChanged += SelectedWhichWeekOfTheMonth_CollectionChanged;

            // Days-of-month mode starts on and the week-and-weekday mode starts off.
            IsMonthlyDaysChecked = true;
        }

        /// <summary>
        /// Routes weekday selection changes. Adds go to the add handler, and removing the
        /// select-all entry clears everything. Any other change, such as removing a single day or a
        /// Reset, Replace or Move, drops the select-all entry, since the selection may no longer be
        /// full.
        /// </summary>
        private void SelectedDaysInWeeks_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                HandleDaysInWeeksAdded(e);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.OfType<DayInWeekModel>().Any(x => x.IsAllSelected))
            {
                HandleDaysInWeeksDeselectAll();
            }
            else
            {
                HandleDaysInWeeksDeselectSelectAllCheckbox();
            }
        }

        /// <summary>
        /// When the select-all entry is added, this posts a fill of every unselected weekday. When
        /// an ordinary day is added, it posts a check that adds select-all once that entry is the
        /// only one left out. Example: with Sunday to Friday selected, adding Saturday leaves only
        /// select-all unselected, so it is added too, which re-enters this method and posts a fill
        /// that finds nothing to add.
        /// </summary>
        private void HandleDaysInWeeksAdded(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems.OfType<DayInWeekModel>().Any(x => x.IsAllSelected))
            {
                // No fill is posted while a removal of the select-all entry is under way.
                if (deselectAllDaysInWeeksInProgress)
                {
                    return;
                }

                // BeginInvoke defers the edit until the current CollectionChanged notification has
                // returned. ObservableCollection refuses changes made from inside its own
                // notification when more than one handler is attached.
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // The flag is set around AddRange so that any non-Add events raised by the
                    // fill do not post a removal of the select-all entry.
                    selectAllDaysInWeeksInProgress = true;

                    SelectedDaysInWeeks.AddRange(DaysInWeeks.Except(SelectedDaysInWeeks).ToList());

                    selectAllDaysInWeeksInProgress = false;
                }));
            }
            else
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    // Except leaves the items of the full list that are not yet selected. The
                    // select-all entry is added only when it is the single item left.
                    var daysNotSelected = DaysInWeeks.Except(SelectedDaysInWeeks).ToList();
                    if (daysNotSelected.Count == 1)
                    {
                        if (daysNotSelected.All(x => x.IsAllSelected))
                        {
                            DayInWeekModel selectAllDaysItem = DaysInWeeks.FirstOrDefault(x => x.IsAllSelected);
                            SelectedDaysInWeeks.Add(selectAllDaysItem);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Posts a clear of the whole weekday selection, so unticking select-all unticks every day.
        /// It returns early when the removal came from HandleDaysInWeeksDeselectSelectAllCheckbox.
        /// </summary>
        private void HandleDaysInWeeksDeselectAll()
        {
            if (deselectAllDaysInWeeksInProgress)
            {
                return;
            }

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                SelectedDaysInWeeks.Clear();
            }));
        }

        /// <summary>
        /// Posts removal of the select-all entry after any other change, so its tick does not stay
        /// on once a day is unticked. Example: all seven days and select-all are selected, and
        /// Monday is removed. This posts the removal of select-all, whose Remove event reaches
        /// HandleDaysInWeeksDeselectAll. That handler returns because
        /// deselectAllDaysInWeeksInProgress is set, so the other six days stay selected.
        /// </summary>
        private void HandleDaysInWeeksDeselectSelectAllCheckbox()
        {
            // The check runs while the fill's AddRange is still raising events, so the fill does
            // not remove the entry that started it.
            if (selectAllDaysInWeeksInProgress)
            {
                return;
            }

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                deselectAllDaysInWeeksInProgress = true;

                DayInWeekModel selectAllDays = DaysInWeeks.FirstOrDefault(x => x.IsAllSelected);
                SelectedDaysInWeeks.Remove(selectAllDays);

                deselectAllDaysInWeeksInProgress = false;
            }));
        }

        /// <summary>
        /// Single-choice weekday handler, used when no select-all entry exists. Once a second item
        /// is added, it posts removal of every selected day whose Name differs from the new one.
        /// The removals raise only Remove events, which this handler ignores, so there is no loop.
        /// Example: Monday is selected and Wednesday is added, so the count is 2 and Monday is
        /// removed.
        /// </summary>
        private void SelectedDayInWeek_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && SelectedDaysInWeeks.Count > 1)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    var newDayInWeek = e.NewItems.OfType<DayInWeekModel>().FirstOrDefault();
                    if (newDayInWeek != null)
                    {
                        // Items are matched by Name, so the new item stays and every item with
                        // another name goes.
                        var daysToRemove = SelectedDaysInWeeks.Where(dw => dw.Name != newDayInWeek.Name).ToList();

                        foreach (var day in daysToRemove)
                        {
                            SelectedDaysInWeeks.Remove(day);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Applies the same select-all scheme as the weekday handler to months. The month list
        /// always holds the select-all entry, at Position 0.
        /// </summary>
        private void SelectedMonthsInYear_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                HandleMonthsInYearAdded(e);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems.OfType<MonthInYearModel>().Any(x => x.IsAllSelected))
            {
                HandleMonthsInYearDeselectAll();
            }
            else
            {
                HandleMonthsInYearDeselectSelectAllCheckbox();
            }
        }

        /// <summary>
        /// Mirrors HandleDaysInWeeksAdded. Selecting the select-all month posts a fill of all
        /// months, and selecting the last missing individual month posts the addition of the
        /// select-all entry.
        /// </summary>
        private void HandleMonthsInYearAdded(NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems.OfType<MonthInYearModel>().Any(x => x.IsAllSelected))
            {
                if (deselectAllMonthsInYearInProgress)
                {
                    return;
                }

                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    selectAllMonthsInYearInProgress = true;

                    // The add that triggered this already put the select-all entry in, so Except
                    // adds only the months not yet selected.
                    SelectedMonthsInYear.AddRange(MonthsInYear.Except(SelectedMonthsInYear).ToList());

                    selectAllMonthsInYearInProgress = false;
                }));
            }
            else
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    var monthsNotSelected = MonthsInYear.Except(SelectedMonthsInYear).ToList();
                    if (monthsNotSelected.Count == 1)
                    {
                        if (monthsNotSelected.All(x => x.IsAllSelected))
                        {
                            MonthInYearModel selectAllMonths = MonthsInYear.FirstOrDefault(x => x.IsAllSelected);
                            SelectedMonthsInYear.Add(selectAllMonths);
                        }
                    }
                }));
            }
        }

        /// <summary>
        /// Unticking the select-all month posts a clear of every selected month, unless the removal
        /// came from HandleMonthsInYearDeselectSelectAllCheckbox.
        /// </summary>
        private void HandleMonthsInYearDeselectAll()
        {
            if (deselectAllMonthsInYearInProgress)
            {
                return;
            }

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                SelectedMonthsInYear.Clear();
            }));
        }

        /// <summary>
        /// Posts removal of the select-all month after any other change.
        /// deselectAllMonthsInYearInProgress is set around the removal so that its Remove event
        /// does not clear the remaining months.
        /// </summary>
        private void HandleMonthsInYearDeselectSelectAllCheckbox()
        {
            if (selectAllMonthsInYearInProgress)
            {
                return;
            }

            Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
            {
                deselectAllMonthsInYearInProgress = true;

                MonthInYearModel selectAllMonths = MonthsInYear.FirstOrDefault(x => x.IsAllSelected);
                SelectedMonthsInYear.Remove(selectAllMonths);

                deselectAllMonthsInYearInProgress = false;
            }));
        }

        /// <summary>
        /// Holds the week-of-month choice to one item, the same way
        /// SelectedDayInWeek_CollectionChanged does for weekdays. The most recently added week
        /// stays, and the others, matched by Name, are removed.
        /// </summary>
        private void SelectedWhichWeekOfTheMonth_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && SelectedWhichWeekOfTheMonth.Count > 1)
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(DispatcherPriority.Background, new Action(() =>
                {
                    var newWeekOfTheMonthModel = e.NewItems.OfType<WeekOfTheMonthModel>().FirstOrDefault();
                    if (newWeekOfTheMonthModel != null)
                    {
                        var weeksToRemove = SelectedWhichWeekOfTheMonth.Where(dw => dw.Name != newWeekOfTheMonthModel.Name).ToList();

                        foreach (var week in weeksToRemove)
                        {
                            SelectedWhichWeekOfTheMonth.Remove(week);
                        }
                    }
                }));
            }
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Each collection setter below stores the new instance and raises a property change so
        /// bindings pick it up. Selection syncing stays attached to the instances created in the
        /// constructor; an instance assigned here gets no handler from this class.
        /// </summary>
        public ObservableCollection<MonthInYearModel> MonthsInYear
        {
            get { return monthsInYear; }
            set
            {
                monthsInYear = value;
                OnPropertyChanged(nameof(MonthsInYear));
            }
        }

        public ObservableCollection<MonthInYearModel> SelectedMonthsInYear
        {
            get { return selectedMonthsInYear; }
            set
            {
                selectedMonthsInYear = value;
                OnPropertyChanged(nameof(SelectedMonthsInYear));
            }
        }

        public ObservableCollection<DayInMonthModel> DaysInMonth
        {
            get { return daysInMonth; }
            set
            {
                daysInMonth = value;
                OnPropertyChanged(nameof(DaysInMonth));
            }
        }

        public ObservableCollection<DayInMonthModel> SelectedDaysInMonth
        {
            get { return selectedDaysInMonth; }
            set
            {
                selectedDaysInMonth = value;
                OnPropertyChanged(nameof(SelectedDaysInMonth));
            }
        }

        public ObservableCollection<WeekOfTheMonthModel> WhichWeekOfTheMonth
        {
            get { return whichWeekOfTheMonth; }
            set
            {
                whichWeekOfTheMonth = value;
                OnPropertyChanged(nameof(WhichWeekOfTheMonth));
            }
        }

        public ObservableCollection<WeekOfTheMonthModel> SelectedWhichWeekOfTheMonth
        {
            get { return selectedWhichWeekOfTheMonth; }
            set
            {
                selectedWhichWeekOfTheMonth = value;
                OnPropertyChanged(nameof(SelectedWhichWeekOfTheMonth));
            }
        }

        public ObservableCollection<DayInWeekModel> DaysInWeeks
        {
            get { return daysInWeeks; }
            set
            {
                daysInWeeks = value;
                OnPropertyChanged(nameof(DaysInWeeks));
            }
        }

        public ObservableCollection<DayInWeekModel> SelectedDaysInWeeks
        {
            get { return selectedDaysInWeeks; }
            set
            {
                selectedDaysInWeeks = value;
                OnPropertyChanged(nameof(SelectedDaysInWeeks));
            }
        }

        /// <summary>
        /// Returns early on an unchanged value, so no change notification is raised.
        /// </summary>
        public bool IsMonthlyDaysChecked
        {
            get { return isMonthlyDaysChecked; }

            set
            {
                if (value == isMonthlyDaysChecked)
                {
                    return;
                }

                isMonthlyDaysChecked = value;
                NotifyOfPropertyChange(nameof(IsMonthlyDaysChecked));
            }
        }

        public bool IsMonthlyOnChecked
        {
            get { return isMonthlyOnChecked; }
            set
            {
                if (value == isMonthlyOnChecked)
                {
                    return;
                }

                isMonthlyOnChecked = value;
                NotifyOfPropertyChange(nameof(IsMonthlyOnChecked));
            }
        }

        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Checks in order: at least one month, then in days mode at least one day, then in week
        /// mode a week and a weekday. Each missing choice throws ScheduleTriggerValidationException
        /// with its own message resource, and later checks are not reached.
        /// </summary>
        public void ValidateModel()
        {
            if (!IsOneMonthInYearSelected())
            {
                throw new ScheduleTriggerValidationException(Resources.ScheduleWindow_ErrorMessage_SelectOneOrMoreMonths);
            }

            if (IsMonthlyDaysChecked)
            {
                if (!IsOneDayInMonthSelected())
                {
                    throw new ScheduleTriggerValidationException(Resources.ScheduleWindow_ErrorMessage_SelectOneOrMoreDaysInMonth);
                }
            }

            if (IsMonthlyOnChecked)
            {
                if (!IsOneWhichWeekOfTheMonthSelected())
                {
                    throw new ScheduleTriggerValidationException(Resources.ScheduleWindow_ErrorMessage_SelectOnWichWeekOfTheMonth);
                }

                if (!IsOneDayInWeeksSelected())
                {
                    throw new ScheduleTriggerValidationException(Resources.ScheduleWindow_ErrorMessage_SelectOnWichDaysOfTheWeek);
                }
            }

            // Checks for impossible dates. If the helper accepts every pair, nothing happens.
            // Otherwise, when more than one month or more than one day is chosen and at least one
            // pair is valid, a warning is shown and the method returns. In every other case it
            // throws ScheduleTriggerValidationErrorException, a different type from the checks
            // above. Example: February alone with day 30 gives counts of 1 and 1, so if the helper
            // rejects it the method throws without looking for a partial match.
            if (IsMonthlyDaysChecked)
            {
                if (!IsSelectedDaysInMonthAllValid())
                {
                    // The select-all month entry counts here, so choosing all months gives a count
                    // of 13 and takes this branch, even though the helper never sees position 0.
                    if (selectedMonthsInYear.Count > 1 || selectedDaysInMonth.Count > 1)
                    {
                        if (IsAtLeast1SelectedDayInMonthValid())
                        {
                            OnShowMessage(new ShowMessageEventArgs(mainInstruction: Resources.ScheduleWindow_WarningMessage_DateDoesNotExistInMonthOfSelection,
                                                                           title: Resources.ScheduleWindow_Title,
                                                                           type: MessageType.Warning,
                                                                           button: MessageButton.OK,
                                                                           width: 200));
                            // Returning after the warning means the method completes normally even
                            // though some chosen dates do not exist.
                            return;
                        }
                    }

                    throw new ScheduleTriggerValidationErrorException(Resources.ScheduleWindow_ErrorMessage_DateDoesNotExistInMonth);
                }
            }
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// These count checks include the select-all month entry when it is selected.
        /// </summary>
        private bool IsOneMonthInYearSelected()
        {
            return SelectedMonthsInYear.Count > 0;
        }

        private bool IsOneDayInMonthSelected()
        {
            return SelectedDaysInMonth.Count > 0;
        }

        /// <summary>
        /// Public, unlike the other count checks; true when any week of the month is selected.
        /// </summary>
        public bool IsOneWhichWeekOfTheMonthSelected()
        {
            return SelectedWhichWeekOfTheMonth.Count > 0;
        }

        public bool IsOneDayInWeeksSelected()
        {
            return SelectedDaysInWeeks.Count > 0;
        }

        /// <summary>
        /// Passes the month Positions, with the select-all value 0 filtered out, and the day
        /// Numbers to SchedulerValidationHelper, which reports whether the whole selection is
        /// valid.
        /// </summary>
        private bool IsSelectedDaysInMonthAllValid()
        {
            return SchedulerValidationHelper.IsSelectedMonthlyTriggerSelectionAllValid(selectedMonthsInYear.Select(x => x.Position).Where(m => m != 0).ToList(), selectedDaysInMonth.Select(x => x.Number).ToList());
        }

        /// <summary>
        /// Takes the same inputs as above but asks the helper whether at least one selection is
        /// valid. ValidateModel uses it only to choose between the warning and the error.
        /// </summary>
        private bool IsAtLeast1SelectedDayInMonthValid()
        {
            return SchedulerValidationHelper.IsAtLeastOneSelectedMonthlyTriggerSelectionValid(selectedMonthsInYear.Select(x => x.Position).Where(m => m != 0).ToList(), selectedDaysInMonth.Select(x => x.Number).ToList());
        }

        #endregion Private Methods
    }
}
