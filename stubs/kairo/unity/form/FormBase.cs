// Stand-in for the in-house framework's kairo.unity.form.FormBase: a screen of the game (a form)
// that a FormManagerBase runs in its stack. The game's forms override the life cycle (Init when
// put on the stack, Update each frame while on top, Draw each frame, Resume when on top again,
// Finish when taken off) and the touch handlers (OnTouchEvent, GetTouchValue, SetTouchValue).
using kairo.unity.surface;
using kairo.unity.ui;

namespace kairo.unity.form {
	public abstract class FormBase {
		private readonly int id_;
		internal FormManagerBase manager_;

		protected FormBase(int id) {
			id_ = id;
		}

		public int GetId() {
			return id_;
		}

		public virtual bool Init() {
			return true;
		}

		public virtual bool Update() {
			return true;
		}

		public virtual void Draw(Graphics g) {
		}

		public virtual bool Resume() {
			return true;
		}

		public virtual bool Finish() {
			return true;
		}

		/// <summary>
		/// A touch on one of the form's touch regions. Returning true lets the framework act on it
		/// too (on a tap: press the region's keys, or hand its value to SetTouchValue); false means
		/// the form has handled it.
		/// </summary>
		public virtual bool OnTouchEvent(TouchEvent e) {
			return true;
		}

		/// <summary>The form's current value of a touch value type (type in the high 16 bits).</summary>
		public virtual int GetTouchValue(int type, int index) {
			return 0;
		}

		/// <summary>Sets the form's value of a touch value type (type in the high 16 bits), e.g. from a tap.</summary>
		public virtual void SetTouchValue(int type, int value) {
		}

		/// <summary>True while the form is the top form of the manager that runs it.</summary>
		public bool Active() {
			return manager_ != null && manager_.GetTopForm() == this;
		}

		/// <summary>Takes this form off the stack of the manager that runs it.</summary>
		public bool Pop() {
			return manager_ == null || manager_.RemoveForm(this);
		}
	}
}
