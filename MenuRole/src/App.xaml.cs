/*
 * Declares the WPF application class; its constructor adds no startup behavior.
 */
namespace MenuRole {
    
    
    /// <summary>
    /// App
    /// </summary>
    public partial class App : System.Windows.Application {
        
        public App() {
        }
    }
}
