using System;
using System.Runtime.InteropServices;

// Native name   : ArFarm
namespace ArNxtToolkit {
    
    /// <summary>
    /// Submits render jobs to a farm folder: CreateJobFolder, the model and view files, then per
    /// task OpenTask, the task's steps and CloseTask, and last StartJob. Each call returns 1 on
    /// success and 0 on failure.
    /// </summary>
    public class MArFarm : MArDisposableObject<CArObject>
    {
        public unsafe string FarmFolder {
            get { return NativeMethods.ArFarm(m_ptr).FarmFolder; }
            set { NativeMethods.ArFarm(m_ptr).FarmFolder = value ?? ""; }
        }

        /// <summary>
        /// The folder of the job made by the last CreateJobFolder ("" before).
        /// </summary>
        public unsafe string JobFolder { get { return NativeMethods.ArFarm(m_ptr).JobFolder; } }

        public unsafe int CreateJobFolder(string sJobName) { return NativeMethods.ArFarm_CreateJobFolder(m_ptr, sJobName); }

        public unsafe int WriteModelFile(string sName, MArDoc doc, MArView view) {
            return doc == null ? 0 : NativeMethods.ArFarm_WriteModelFile(m_ptr, sName, doc.m_cptr, view == null ? null : view.m_cptr);
        }

        public int WriteModelFile(string sName, MArDoc doc) { return WriteModelFile(sName, doc, null); }

        public unsafe int WriteViewFile(string sName, MArView view) {
            return view == null ? 0 : NativeMethods.ArFarm_WriteViewFile(m_ptr, sName, view.m_cptr);
        }

        public unsafe int OpenTask(int iTask) { return NativeMethods.ArFarm_OpenTask(m_ptr, iTask); }

        public unsafe int TaskReadDataFile(string sName) { return NativeMethods.ArFarm_TaskReadDataFile(m_ptr, sName); }

        public unsafe int TaskRender(int iPasses) { return NativeMethods.ArFarm_TaskCommand(m_ptr, "render " + iPasses); }

        public unsafe int TaskSavePng(string sFile, [MarshalAs(UnmanagedType.U1)] bool bAlpha) {
            return NativeMethods.ArFarm_TaskCommand(m_ptr, (bAlpha ? "save-png-alpha " : "save-png ") + sFile);
        }

        public unsafe int TaskSaveNative(string sFile) { return NativeMethods.ArFarm_TaskCommand(m_ptr, "save-native " + sFile); }

        /// <summary>
        /// Writes the open task's slice: iRows image rows from row iTop.
        /// </summary>
        public unsafe int WriteSliceFile(int iTop, int iRows) { return NativeMethods.ArFarm_WriteSliceFile(m_ptr, iTop, iRows); }

        public unsafe int TaskGetSlices() { return NativeMethods.ArFarm_TaskCommand(m_ptr, "slices"); }

        public unsafe int WriteNumSlices(int iSlices) { return NativeMethods.ArFarm_WriteNumSlices(m_ptr, iSlices); }

        public unsafe int CloseTask() { return NativeMethods.ArFarm_CloseTask(m_ptr); }

        public unsafe int StartJob() { return NativeMethods.ArFarm_StartJob(m_ptr, DateTime.Now); }

        public unsafe int StartJob(int iYear, int iMonth, int iDay, int iHour, int iMinute) {
            return NativeMethods.ArFarm_StartJob(m_ptr, new DateTime(iYear, iMonth, iDay, iHour, iMinute, 0));
        }
    }
}
