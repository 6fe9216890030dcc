/*
This rhino command is to be used during plugin development.
It looks for ArMaterial library files, finds externally parts of mateials. Extracts them
to a single flat directory and Writes the material files with
the updated external references.

To execute:

Rhino main window "Command:"- enter "FlamingoNXtExtractMaterialBitmaps"
*/
using System;
using System.Windows.Forms;
using System.IO;
using CFlamingoNXtArMaterials;
using MIROZO.Rhino;
using CArMaterial = CFlamingoNXtArMaterials.CArMaterial;
using ArNxtToolkit;

namespace FlamingoNXtNet.Commands
{
	public class CommandFlamingoNXtExtractMaterialBitmaps : FlamingoTestCommand
	{
		/// <summary>
		/// Remembered on this command object between runs: the folder whose whole tree is searched
		/// for material files, and the single flat folder that extracted images are copied into.
		/// </summary>
		string m_SourceFolder = null;
		string m_OutputFolder = null;

		public override Guid CommandUUID()
		{
			return new Guid("{B0ABF156-3F8A-47F4-9AAB-CF3B8F8130F3}");
		}

		public override string EnglishCommandName()
		{
			return FlamingoNXtNet.UI.LOC.COMMANDNAME("FlamingoNXtExtractMaterialBitmaps");
		}

		public override IRhinoCommand.result FlamingoRunCommand(IRhinoCommandContext context)
		{
			try
			{
				using(FolderBrowserDialog fbd = new FolderBrowserDialog())
				{
					fbd.ShowNewFolderButton = false;
					fbd.Description = "Material and Plant Library Source Folder";

					// With no earlier choice, the dialog starts at the parent folder of the
					// default common Materials path.
					if(String.IsNullOrEmpty(m_SourceFolder))
					{
						//Last ditch effort find first folder 
						m_SourceFolder = Path.GetDirectoryName(CFlamingoNxtNetDirectoryManager.BuildDefaultCommonAppPath("Materials"));
					}

					fbd.SelectedPath = m_SourceFolder;
					// The output folder is asked for only after the source folder is accepted; a
					// non-OK answer to either dialog cancels the command.
					DialogResult dr = Util.ShowFolderDialog(context, fbd);
					if(dr == DialogResult.OK)
					{
						m_SourceFolder = fbd.SelectedPath;
					
						if(String.IsNullOrEmpty(m_OutputFolder))
						{
							m_OutputFolder = Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory);
						}
						fbd.Description = "Extract Bitmaps To Folder";
						fbd.ShowNewFolderButton = true;
						fbd.SelectedPath = m_OutputFolder;
						dr = Util.ShowFolderDialog(context, fbd);
						if(dr == DialogResult.OK)
						{
							m_OutputFolder = fbd.SelectedPath;
						}
					}
				
					if(dr != DialogResult.OK)
						return IRhinoCommand.result.cancel;
				}

				Cursor.Current = Cursors.WaitCursor;
				{
					System.Collections.Generic.List<string> directories = new System.Collections.Generic.List<string>();
					System.Collections.Generic.List<string> mat_files = new System.Collections.Generic.List<string>();
					System.Collections.Generic.List<string> plant_files = new System.Collections.Generic.List<string>();

					directories.Add(m_SourceFolder);
					// The list grows while it is read, so the index loop visits every subfolder
					// breadth-first: a root holding A, where A holds B, is searched in the order
					// root, A, B.
					for(int i=0; i<directories.Count; i++)
					{
						string[] files = Directory.GetFiles(directories[i], "*.ArMaterial");
						if(files != null && files.Length > 0)
							mat_files.AddRange(files);

						string[] found_directories = Directory.GetDirectories(directories[i]);
						directories.AddRange(found_directories);
					}
				
					// Any exception from the search or the processing that escapes here ends the
					// command with failure.
					ProcessMaterialFiles(mat_files);
					ProcessPlantFiles(plant_files);

					Cursor.Current = Cursors.Default;
				}
			}
			catch(Exception)
			{
				return IRhinoCommand.result.failure;
			}
			return IRhinoCommand.result.success;
		} //End RunCommand

		/// <summary>
		/// Reads each material file and rewrites its image references from the root of its material
		/// tree down. It writes the file back in place only if at least one image was changed. Each
		/// material is disposed even when processing throws; an exception stops the remaining files
		/// and is shown in a message box.
		/// </summary>
		private void ProcessMaterialFiles(System.Collections.Generic.List<string> file_list)
		{
			try
			{
				CArMaterial mat;
				foreach (string file_name in file_list)
				{
					mat = new CArMaterial();
					try 
					{
						// A read result above zero is taken as success; any other file is skipped
						// unchanged.
						if(mat.Read(file_name) > 0)
						{
							mat.SetMaterialTreePtr(MArMaterial.kPtrPos.kRoot);
							if (ProcessMaterail(mat))
								mat.Write(file_name);
						}
					}
					finally
					{
						if(mat != null)
							mat.Dispose();
					}
				} //End foreach
			}
			catch(Exception ex)
			{
				Util.DisplayExceptionMessageBox(ex);
			}
		} //End ProcessMaterialFiles

		private void ProcessPlantFiles(System.Collections.Generic.List<string> file_list)
		{
			try
			{
				MArPlant plant;
				foreach (string file_name in file_list)
				{
					plant = new MArPlant();
					try 
					{
						plant.Init(file_name);
					}
					finally
					{
						if(plant != null)
							plant.Dispose();
					}
				} //End foreach
			}
			catch(Exception ex)
			{
				Util.DisplayExceptionMessageBox(ex);
			}
		} //End ProcessPlantFiles

		/// <summary>
		/// Recursive walk over the node the material's tree pointer is on. It extracts the blend
		/// image and every channel image below kMaxImages, then for a branch processes the left and
		/// right children in turn. Returns true if any image in this node or below was changed,
		/// which tells the caller to write the file.
		/// </summary>
		private bool ProcessMaterail(MArMaterial material)
		{
			bool bRet = false;
			if(material != null)
			{
				//Blend image
				using(MArImageMap blendImageMap = material.BlendImage())
				{
					if(this.ExtractImageMap(blendImageMap))
					{
						material.SetBlendImage(blendImageMap);
						bRet = true;
					}
				}
				
				//Individual Material Channel Bitmaps
				for (int i = 0; i < (int)MArMaterial.kMapping.kMaxImages; ++i)
				{
					if(material.ImageExists(i))
					{
						using(MArMaterialImage materialImage = material.GetImage(i))
						{
							if(this.ExtractImageMap(materialImage))
							{
								// The changed image is set back on the material through a new
								// copy, and both images are disposed when their using blocks end.
								using(MArMaterialImage newMaterialImage = new MArMaterialImage(materialImage))
								{
									material.SetImage(i, newMaterialImage);  
								}
								bRet = true;
							}
						}
					}
				}

				//Process branch
				if(!material.IsLeaf)
				{
					int node_type = material.NodeType;
					// The pointer moves to each child and back to the parent around every
					// recursive call, so the walk ends on the node it started at. The children are
					// only processed when the node type is zero or more.
					material.SetMaterialTreePtr(MArMaterial.kPtrPos.kLeft);
					if(node_type>=0 && this.ProcessMaterail(material)) 
					{
						bRet = true;
					}
					material.SetMaterialTreePtr(MArMaterial.kPtrPos.kParent);

					material.SetMaterialTreePtr(MArMaterial.kPtrPos.kRight);
					if(node_type>=0 && this.ProcessMaterail(material)) 
					{
						bRet = true;
					}
					material.SetMaterialTreePtr(MArMaterial.kPtrPos.kParent);
				}			
			}
			return bRet;
		}
		/// <summary>
		/// Copies an embedded image map's source file into the output folder and relinks the map to
		/// the copy. The source is located by map name first, then by name. The copy keeps only the
		/// file name, so two sources with the same name end up in one file, the later overwriting
		/// the earlier.
		/// </summary>
		private bool ExtractImageMap(MArImageMap imap)
		{
			if(imap!=null)
			{
				string sourceFileName = String.Empty;
				string newFileName = String.Empty;

				try
				{
					if(imap.Embedded)
					{
						sourceFileName = Util.FindFile(imap.MapName);
						//1.1.5 - only version that has map name is checked out in v1, try and get map from name for 1.0 version docs
						if(String.IsNullOrEmpty(sourceFileName))
							sourceFileName = Util.FindFile(imap.Name);

						if(!String.IsNullOrEmpty(sourceFileName))
						{
							newFileName = m_OutputFolder + System.IO.Path.DirectorySeparatorChar + System.IO.Path.GetFileName(sourceFileName);
							System.IO.File.Copy(sourceFileName, newFileName, true);
							// Marking the map linked and not embedded before Init points it at the
							// copied file from now on, which ProcessMaterail then stores on the
							// material.
							imap.Linked = true;
							imap.Embedded = false;
							imap.Init(newFileName);
							return true;
						}
						else
						{
							RhUtil.RhinoApp().Print("Error resolving image map, Name:\"" + imap.Name + "MapName: \"" + imap.MapName + "\"" +"\n");
						}
					}
				}
				catch(Exception ex)
				{
					// Copy or relink exceptions are printed with both paths, and the map counts as
					// unchanged.
					RhUtil.RhinoApp().Print("Exception coping file: \"" + sourceFileName + "\" to \"" + newFileName + "\" :: " + ex.Message + "\n");
				}
			}
			// Null maps, maps that are not embedded and maps whose file could not be found all
			// return false and leave the material unchanged.
			return false;
		} //End ExtractImageMap
	} //End class CommandFlamingoNXtExtractMaterialBitmaps
} //End namespace FlamingoNXtNet.Commands
