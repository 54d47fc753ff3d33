namespace DataStream.WPFGUI.EditorJobGroup.Converters
{
	using System.Windows;
	using System.Windows.Input;

	using Microsoft.Xaml.Behaviors;

	using DataStream.Engine.Job.Constant;
	using WelmeLio.Core.WPFGUI.Extensions;
	using DataStream.WPFGUI.EditorJobGroup.Interface;


	/// <summary>
	/// Attached to an element that stands for one rule class; while the mouse is over it, the job
	/// shown in the enclosing editor highlights that class.
	/// </summary>
	public class MouseOverJobClassBehaviour : Behavior<FrameworkElement>
	{
		/// <summary>
		/// Stores the type of row that the mouse over will highlight.
		/// </summary>
		private JobClass _ruleClass = JobClass.Null;
		
		public MouseOverJobClassBehaviour() : base() { }
		
		/// <summary>
		/// Gets or sets the type of row that the mouse over will highlight.
		/// </summary>
		public JobClass Class
		{
			get { return this._ruleClass; }
			set
			{
				// Changing the class while the mouse is already over the element has no effect
				// until the next mouse enter.
				this._ruleClass = value;
			}
		}
		
		/// <summary>
		/// Sets up the object when it is attached to another object.
		/// </summary>
		protected override void OnAttached()
		{
			// setup
			this.AssociatedObject.MouseEnter += AssociatedObject_MouseEnter;
			// Handlers are removed in OnDetaching so a detached behaviour does not keep the
			// element or job alive.
			this.AssociatedObject.MouseLeave += AssociatedObject_MouseLeave;
			
			//call base
			base.OnAttached();
		}

		/// <summary>
		/// Removes references when the object is removed. <see cref="Microsoft.Xaml.Behaviors.Behavior{T}"/> base
		/// class to perform other functions associated with detaching behaviors.
		/// </summary>
		protected override void OnDetaching()
		{
			// cleanup
			this.AssociatedObject.MouseEnter -= AssociatedObject_MouseEnter;
			this.AssociatedObject.MouseLeave -= AssociatedObject_MouseLeave;

            //call base
            base.OnDetaching();
		}

		/// <summary>
		/// Reset the highlight when the mouse exits.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AssociatedObject_MouseLeave(object sender, MouseEventArgs e)
		{
			// get the model behind the current job
			IEditJobHost host = (sender as DependencyObject)?.FindVisualParent<IEditJobHost>();
			// The element may be outside an editor host, or the host may have no job yet; both
			// cases are ignored.
			if (host?.JobModel != null)
			{
				// Leaving always clears the highlight, even if another element set it since this
				// one was entered.
				host.JobModel.ClassHighlight = JobClass.Null;
			}
		}

		/// <summary>
		/// Highlight the rule class when the mouse enters.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void AssociatedObject_MouseEnter(object sender, MouseEventArgs e)
		{
			// get the model behind the current job
			IEditJobHost host = (sender as DependencyObject)?.FindVisualParent<IEditJobHost>();
			if (host?.JobModel != null)
			{
				// The last element entered wins, as the job keeps a single highlighted class.
				host.JobModel.ClassHighlight = this._ruleClass;
			}
		}
	}
}
