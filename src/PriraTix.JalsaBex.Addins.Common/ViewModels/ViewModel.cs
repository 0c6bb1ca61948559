using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Threading;
using PriraTix.JalsaBex.Addins.Common.Interfaces;
using PriraTix.JalsaBex.Addins.Common.Models;
using PriraTix.JalsaBex.Addins.Common.PresentationUtils;
using PriraTix.JalsaBex.Addins.Common.Properties;
using PriraTix.JalsaBex.Addins.Common.Services;
using PriraTix.JalsaBex.Addins.Common.Views;
using Caliburn.Micro;
using Unity;

namespace PriraTix.JalsaBex.Addins.Common.ViewModels
{
    /// <summary>
    /// Base class for all view models.
    /// It extends the <see cref="Caliburn.Micro.PropertyChangedBase"/> and provides a number of common properties and event dispatchers.
    /// </summary>
    public abstract class ViewModel : PropertyChangedBase, IValidatable, IDataErrorInfo, IViewModel, IDisposable
    {
        /// <summary>
        /// Dispatcher of the UI thread.
        /// If you need to access the UI thread, please use this <see cref="Dispatcher"/>.
        /// Note: If the ViewModel is displayed in a ModalView YOU NEED TO UPDATE it.
        /// </summary>
        protected Dispatcher Dispatcher { get;  private set; }
        
        /// <summary>
        /// Gets the cache of the feature flags.
        /// </summary>
        protected IFeatureFlagsCache FeatureFlagsCache { get; private set; }

        /// <summary>
        /// Event declaration for notifying any View listeners that a new View should be initializad and shown to the user on-top of the existing one (and as a modal).
        /// </summary>
        public event EventHandler<ShowModalViewEventArgs> ShowModalView;
        
        /// <summary>
        /// The equivalent of <see cref="ShowModalView"/> but used to start up a background progress, begin and end its UI context, and display it on-top of the current view as a modal.
        /// The listener provides the UI context through the event arguments.
        /// The caller is responsible of starting and ultimately ending both the worker and the returned UI context.
        /// </summary>
        public event EventHandler<BeginProgressDialogEventArgs> BeginProgressDialog;        

        /// <summary>
        /// A reference to this ViewModel's parent.
        /// </summary>
        private ViewModel Parent { get; set; }

        /// <summary>
        /// The Window that will host this view model
        /// </summary>
        protected Window OwnerView { get; private set; }
        
        public IntPtr WindowHandler { get; private set; }

        /// <summary>
        /// Errors keyed by property name. The "" key holds the object-level error set through
        /// SetError(string).
        /// </summary>
        private readonly Dictionary<string, string> errors = new Dictionary<string, string>();
        private readonly List<ViewModel> children = new List<ViewModel>();


        /// <summary>
        /// Init tasks registered through RegisterInitializationTask. IsLoading stays true while any
        /// of them is pending.
        /// </summary>
        private AsyncOperationsTracker InitializationTasks { get; }

        /// <summary>
        /// Contains the current error message if any. This is used by DataTemplates to hide the parent control.
        /// Note that this is not for validation purposes, but for displaying errors such as network errors (retrievals).
        /// </summary>
        [Obsolete("Please do not use it in new locations. It should be removed from here and added to the classes that use it.")]
        public string ErrorMessage
        {
            get { return errorMessage; }
            set
            {
                errorMessage = value;
                OnPropertyChanged();
            }
        }
        private string errorMessage;

        private bool isModified;
        /// <summary>
        /// Describes if a view has been modified by users and needs saving
        /// </summary>
        public bool IsModified
        {
            get { return isModified; }
            set
            {
                if (isModified != value)
                {
                    isModified = value;
                    OnPropertyChanged();
                }
            }
        }
        
        private bool isLoading;
        /// <summary>
        /// Describes if a view or any of its children are busy executing asynchronous progresses.
        /// It can be set for indication purposes.
        /// </summary>
        public bool IsLoading
        {
            // Reading this walks the whole child subtree. The setter only stores the local flag,
            // so setting false still reads true while own tasks or any child are loading.
            get { return isLoading || InitializationTasks.HasPendingOperations || children.Any(c => c.IsLoading); }
            set
            {
                // The guard only compares the local flag. Changes coming from tasks or children
                // are raised by InitializationTasks_PropertyChanged and
                // ChildViewModel_PropertyChanged.
                if (isLoading != value)
                {
                    isLoading = value;
                    OnPropertyChanged();
                }
            }
        }

        private bool? dialogResult;
        /// <summary>
        /// Gets or sets the value that specifies if the current viewmodel was accepted by the user or not.
        /// </summary>
        public bool? DialogResult
        {
            get { return dialogResult; }
            set
            {
                // Resetting to null is stored silently with no notification. True or false always
                // notifies, even if unchanged.
                dialogResult = value;
                if (value != null)
                    OnPropertyChanged();
            }
        }

        private readonly IPageNavigator pageNavigator;
        private readonly IDialogService dialogService;

        /// <summary>
        /// Services come from IocContainer.Instance, so the container must be configured before any
        /// view model is built. The dispatcher is the constructing thread's. When built on another
        /// thread, call UpdateDispatcher.
        /// </summary>
        protected ViewModel()
        {
            Dispatcher = Dispatcher.CurrentDispatcher;
            InitializationTasks = new AsyncOperationsTracker(false);
            InitializationTasks.TaskFailed += InitializationTasks_TaskFailed;
            InitializationTasks.PropertyChanged += InitializationTasks_PropertyChanged;
            dialogService = IocContainer.Instance.Resolve<IDialogService>();
            pageNavigator = IocContainer.Instance.Resolve<IPageNavigator>();
            WindowHandler = IocContainer.Instance.Resolve<IWindowManager>().MainWindowHandle;
            FeatureFlagsCache = IocContainer.Instance.Resolve<IFeatureFlagsCache>();
        }

        private void InitializationTasks_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Re-raises the tracker's pending-state change as an IsLoading change, since IsLoading
            // is computed from it.
            if (e.PropertyName == nameof(InitializationTasks.HasPendingOperations))
                OnPropertyChanged(nameof(IsLoading));
        }

        private void InitializationTasks_TaskFailed(object sender, NotifyTaskCompletionEventArgs e)
        {
            // The wrapper's exception is unwrapped one level. The dialog receives null when the
            // task carries no exception.
            dialogService.DisplayUnhandledException(Resources.Error_Unexpected, e.TaskWrapper.Exception?.InnerException, Dispatcher);

            // A critical failure closes the whole window chain through the root's DialogResult,
            // not just this view model.
            if (e.TaskWrapper.IsFailureCritical)
                FindRootViewModel().DialogResult = false;
        }

        /// <summary>
        /// Starting point for all view initializations. Should be called in the constructor of the view that owns this viewmodel.
        /// </summary>
        /// <param name="owner">The owner control of this view.</param>
        public async Task InitializeBase(Window owner)
        {
            // Set before Initialize and InitializeChildren so that children registered there copy
            // a non-null OwnerView.
            OwnerView = owner;

            Initialize();
            // Children must be registered by the time the WhenAll below enumerates the list. Later
            // registrations are not initialized by this call.
            OnUIThread(InitializeChildren);

            // Children initialize concurrently with the same owner, each awaiting its own subtree
            // and tasks, before this model's own tasks are awaited.
            await Task.WhenAll(children.Select(c => c.InitializeBase(owner)));
            await InitializationTasks.WaitAllAsync();
            // Hook order, for root P with child C and grandchild G: G's hooks run when C finishes,
            // then C's, then P's last.
            await OnInitializedBase();
        }

        private async Task OnInitializedBase()
        {
            // Children's hooks run one after another, in registration order.
            foreach (ViewModel child in children)
            {
                await child.OnParentInitializedBase();
            }
            // Only the root calls its own hooks. For every other model the parent calls them.
            if (Parent is null)
                await OnParentInitializedBase();
        }

        protected virtual void Initialize()
        { }

        /// <summary>
        /// Overrides this method to initialize all view model children.
        /// </summary>
        public virtual void InitializeChildren()
        { }

        protected virtual void OnInitialized()
        { }

        private async Task OnParentInitializedBase()
        {
            // OnParentInitialized is awaited before OnInitialized runs.
            await OnParentInitialized();
            OnInitialized();
        }

        protected virtual Task OnParentInitialized()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Iterates through all children view models and request their level to close and saves their data.
        /// </summary>
        /// <returns>True if every children level unit from this parent agreed to close or if this viewmodel had no children. False otherwise.</returns>
        public virtual CloseViewRequestResult RequestCloseView()
        {
            // With no children this allows closing. Otherwise it returns the first refusal, and
            // later children are not asked, or else the last child's result.
            CloseViewRequestResult result = CloseViewRequestResult.CreateAllowCloseResult();
            foreach (var child in children)
            {
                result = child.RequestCloseView();
                if (!result.CanClose)
                    break;
            }
            return result;
        }

        /// <summary>
        /// Registers a new child viewmodel to this parent.
        /// </summary>
        /// <param name="childViewModel">The child viewmodel to register</param>
        /// <typeparam name="T">A viewmodel</typeparam>
        /// <returns>The said viewmodel.</returns>
        protected T RegisterChildViewModel<T>(T childViewModel) where T : ViewModel
        {
            // No duplicate check. Registering the same instance twice initializes it twice and
            // subscribes twice.
            children.Add(childViewModel);
            childViewModel.Parent = this;
            childViewModel.OwnerView = OwnerView;

            // Lets a child's IsLoading change bubble up, since the parent's IsLoading includes its
            // children.
            childViewModel.PropertyChanged += ChildViewModel_PropertyChanged;

            return childViewModel;
        }

        protected T RegisterChildViewModel<T>() where T : ViewModel, new()
        {
            return RegisterChildViewModel<T>(new T());
        }

        private void ChildViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only IsLoading is forwarded. Other child changes do not notify the parent.
            if (e.PropertyName == nameof(IsLoading))
                OnPropertyChanged(e.PropertyName);
        }

        /// <summary>
        /// A failure shows the unexpected-error dialog. With isFailureCritical, it also closes the
        /// root.
        /// </summary>
        protected NotifyTaskCompletion RegisterInitializationTask(Task task, bool isFailureCritical = false)
        {
            NotifyTaskCompletion notifyTask = new NotifyTaskCompletion(task, isFailureCritical);
            InitializationTasks.RegisterTask(notifyTask);
            return notifyTask;
        }

        private ViewModel FindRootViewModel()
        {
            ViewModel currentVm = this;
            while (currentVm.Parent != null)
            {
                currentVm = currentVm.Parent;
            }
            return currentVm;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string property = "")
        {
            OnPropertyChanged(false, property);
        }

        /// <summary>
        /// IsModified is only ever raised here, never cleared, so it must be reset explicitly. The
        /// requery makes commands re-evaluate CanExecute after every property change.
        /// </summary>
        protected virtual void OnPropertyChanged(bool causesModification, [CallerMemberName] string property = "")
        {
            // The IsModified setter calls the false overload, so this does not recurse.
            IsModified |= causesModification;
            NotifyOfPropertyChange(property);
            CommandManager.InvalidateRequerySuggested();
        }

        /// <summary>
        /// Asks an unique MessageView to be shown as a modal.
        /// </summary>
        /// <param name="eventArgs"></param>
        protected MessageResult OnShowMessage(ShowMessageEventArgs eventArgs)
        {
            // The dialog reports its answer in eventArgs.Result, which is read only after
            // ShowModalMessage returns.
            dialogService.ShowModalMessage(eventArgs, OwnerView);
            return eventArgs.Result;
        }

        protected static string OnOpenFileDialog(OpenFileDialogEventArgs args)
        {
            Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog
            {
                Filter = args.Filter
            };
            var result = openFileDialog.ShowDialog();
            // Null when the user cancels or closes the dialog.
            return result == true ? openFileDialog.FileName : null;
        }

        /// <summary>
        /// Only reached on the root through DisplayModalView, so only the root's ShowModalView
        /// subscribers see the request.
        /// </summary>
        private bool OnShowModalView<TView>(ViewModel viewModel) where TView : WindowBase
        {
            var eventArgs = new ShowModalViewEventArgs(typeof(TView), viewModel);
            ShowModalView?.Invoke(this, eventArgs);
            return eventArgs.DialogResult;
        }

        /// <summary>
        /// Prepares and returns a collectionview source which collection can be bound to UI components.
        /// </summary>
        /// <param name="sourceCollection">The collection that the view will contain when the view is created</param>
        /// <param name="sortProperty">The property name of the property that the sort will be applied to.</param>
        /// <param name="sortDirection"></param>
        /// <returns>A fully prepared collection view of the given source</returns>
        protected static ICollectionView CreateSortedCollectionViewSource(INotifyCollectionChanged sourceCollection, string sortProperty, ListSortDirection sortDirection)
        {
            CollectionViewSource source = new CollectionViewSource {Source = sourceCollection};
            ICollectionView collectionView = source.View;
            // The sort applies to the view only. The source collection keeps its order.
            collectionView.SortDescriptions.Add(new SortDescription(sortProperty, sortDirection));
            return collectionView;
        }

        /// <summary>
        /// Prepares and returns a collectionview source which collection can be bound to UI components.
        /// The default sorting order will be ascending, that is by using <see cref="ListSortDirection.Ascending"/>.
        /// </summary>
        /// <param name="sourceCollection">The collection that the view will contain when the view is created</param>
        /// <param name="sortProperty">The property name of the property that the sort will be applied to.</param>
        /// <returns>A fully prepared collection view of the given source with ascending sorting</returns>
        protected static ICollectionView CreateSortedCollectionViewSource(INotifyCollectionChanged sourceCollection, string sortProperty)
        {
            return CreateSortedCollectionViewSource(sourceCollection, sortProperty, ListSortDirection.Ascending);
        }

        protected bool DisplayModalView<TView>(ViewModel viewModel) where TView : WindowBase
        {
            return FindRootViewModel().OnShowModalView<TView>(viewModel);
        }

        /// <summary>
        /// Opens the specified modal view with an associated viewModel of a type specified in the second generic argument.
        /// </summary>
        /// <typeparam name="TView">The view type</typeparam>
        /// <typeparam name="TViewModel">The viewmodel type</typeparam>
        /// <returns>True if dialog was accepted, false otherwise.</returns>
        protected bool DisplayModalView<TView, TViewModel>() where TView : WindowBase where TViewModel : ViewModel, new()
        {
            // TViewModel comes from the container, so its dependencies are injected, despite the
            // new() constraint.
            return FindRootViewModel().OnShowModalView<TView>(IocContainer.Instance.Resolve<TViewModel>());
        }

        #region IDataErrorInfo

        /// <summary>
        /// Returns true if this viewmodel is valid and it has no validation errors, and false otherwise.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public virtual bool IsValid => errors.Count == 0;

        /// <summary>
        /// Gets a message that indicates what is wrong with this object.
        /// This is the first validation error message, if any, otherwise it will return empty.
        /// In case you wish to retrieve all object properties error use the System.ComponentModel.IDataErrorInfo["something"] overload.
        /// </summary>
        public virtual string Error => errors.Values.FirstOrDefault();

        /// <summary>
        /// Returns the validation error of the specified property that is associated with this object.
        /// </summary>
        /// <param name="propertyName">Name of the property</param>
        /// <returns>Returns an error message associated with the property, or <see cref="String.Empty"/> if there is no error. Never returns null.</returns>
        public virtual string this[string propertyName]
        {
            // Querying also records the result in errors, so a property's error counts toward
            // IsValid only after a binding or caller has asked for it.
            get
            {
                string fieldError = GetError(propertyName);
                SetError(propertyName, fieldError);
                return fieldError;
            }
        }

        /// <summary>
        /// Gets the validation message for the specified field. The message is determined based upon instance 
        /// itself (which is being validated) as well as any additional properties that participate in the 
        /// validation (i.e. for cross-field validation).
        /// </summary>
        /// <param name="propertyName">The name of the property to validate</param>
        /// <returns>The error message for the property, otherwise the result of the custom property validation.</returns>
        protected virtual string GetError(string propertyName)
        {
            // A null name skips DataAnnotations and runs only OnCustomPropertyValidation(null).
            bool validateAll = propertyName == null;

            // Create the collection of property errors (ignored if validateAll is true)
            List<ValidationResult> propertyErrors = new List<ValidationResult>();

            // Create the validation context which allows properties that are being validated
            // to verify their own validation (i.e. to e.g. check whether StartDate is before EndDate)
            ValidationContext validationContext = new ValidationContext(this, null, null) {MemberName = propertyName};
            
            // An unknown property name yields null, which is then validated as null.
            object value = validateAll ? null : GetValidatablePropertyValue(propertyName);
            
            if (validateAll || Validator.TryValidateProperty(value, validationContext, propertyErrors))
            {
                //check if the property specified in propertyName has any custom validation associated with it
                return OnCustomPropertyValidation(propertyName);
            }

            // Only the first annotation error is returned, and custom validation is not run when
            // annotations fail.
            return propertyErrors.First().ErrorMessage;
        }

        /// <summary>
        /// Allows derived viewmodels, in a <see cref="IDataErrorInfo"/> scenario, to specify their own validation of a given property.
        /// This does NOT test the one validated via System.ComponentModel.DataAnnotations.
        /// </summary>
        /// <param name="propertyName">The property name to be validated</param>
        /// <returns>Empty string if no error was found. If error was found, the error message.</returns>
        protected virtual string OnCustomPropertyValidation(string propertyName)
        {
            return string.Empty;
        }

        private object GetValidatablePropertyValue(string propertyName)
        {
            // Check to see if the specified property exists in this instance.
            PropertyInfo dependencyProperty = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly);

            // Try to look in one of its base types/interfaces, if applicable
            if (dependencyProperty == null)
                dependencyProperty = GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);

            // Bail if we can't find the property to validate
            return dependencyProperty?.GetValue(this);
        }

        #endregion
        
        #region Error methods

        protected void SetError(string errorMessage)
        {
            SetError(null, errorMessage);
        }

        private void SetError(string propertyName, string errorMessage)        {
            bool raisePropertyChanged = false;
            // A null name shares the "" key with SetError(string).
            var key = propertyName ?? "";
            int previousErrorCount = errors.Count;

            // Adding or removing an error to trigger the PropertyChanged only when required. See PropertyChanged bubbling from UserViewModel to WindowBase
            if (string.IsNullOrEmpty(errorMessage))
            {
                // IsValid and Error are raised only when the count crosses zero: 0→1 and 1→0
                // notify, but 1→2 and 2→1 do not.
                if (errors.Remove(key) && previousErrorCount == 1)
                {
                    raisePropertyChanged = true;
                }
            }
            else
            {
                errors[key] = errorMessage;

                if (previousErrorCount == 0)
                {
                    raisePropertyChanged = true;
                }
            }

            if (raisePropertyChanged)
            {
                OnPropertyChanged(nameof(IsValid));
                OnPropertyChanged(nameof(Error));
            }
        }

        #endregion

        public void DisplayUnhandledException(string headerMessage, Exception exception)
        {
            dialogService.DisplayUnhandledException(headerMessage, exception, Dispatcher);
        }

        /// <summary>
        /// Is useful in some cases to update the viewmodel ownership of the UI thread when carrying out dependency injection operations in modal windows. 
        /// </summary>
        public void UpdateDispatcher()
        {
            // Call this on the modal window's UI thread. It captures whichever thread calls it.
            Dispatcher = Dispatcher.CurrentDispatcher;
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only managed cleanup. There is no finalizer to call this with false.
            if (!disposing) return;

            InitializationTasks.PropertyChanged -= InitializationTasks_PropertyChanged;
            InitializationTasks.TaskFailed -= InitializationTasks_TaskFailed;

            // Disposing a parent also unsubscribes and disposes every registered child.
            foreach (ViewModel child in children)
            {
                child.PropertyChanged -= ChildViewModel_PropertyChanged;
                child.Dispose();
            }
        }

        #endregion IDisposable

        protected void NavigateToPage<TPage>() where TPage : System.Windows.Controls.Page
        {
            pageNavigator.NavigateToPage<TPage>(this);
        }

        /// <summary>
        /// Routes Caliburn's OnUIThread through the dialog service on this model's Dispatcher, with
        /// errors shown to the user.
        /// </summary>
        protected override void OnUIThread(Action action)
        {
            OnUIThread(action, true);
        }

        private void OnUIThread(Action action, bool displayErrorToUser)
        {
            dialogService.OnUIThread(action, displayErrorToUser, Dispatcher);
        }

        protected ProgressWorkerUIContext StartProgressWorkerUiContext(ProgressViewModel progressVm)
        {
            var eventArgs = new BeginProgressDialogEventArgs(progressVm);
            // Raised on this instance, not the root. A listener must fill ProgressWorkerUiContext,
            // or the call throws.
            BeginProgressDialog?.Invoke(this, eventArgs);
            if (eventArgs.ProgressWorkerUiContext == null)
                throw new InvalidOperationException("The current ViewModel is not linked to an ancestor WindowBase.");
            return eventArgs.ProgressWorkerUiContext;
        }
    }
}
