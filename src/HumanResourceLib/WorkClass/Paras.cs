/*
 * Carries one integer, WorkCity, which is 0 until a caller sets it.
 */
namespace HumanResourceLib.WorkClass {
    public class Paras {
        private int _workCity;

        public Paras() {
        }

        public int WorkCity {
            get => _workCity;
            set => _workCity = value;
        }
    }
}
