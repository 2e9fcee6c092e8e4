/*
 * Builds an in-memory description of one class (a name, an optional description, base class names,
 * instance variables and functions) and writes it out as an indented block of ".head" outline
 * lines. Callers fill it through the Add methods in any order. Save then emits the block at a
 * nesting level chosen by the caller, handing each variable and function to its own Save with a
 * deeper level. Each Add method wraps a failure in a CSalException tagged with this class and
 * method. Save lets CSalExceptions from nested saves pass through unchanged.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace SalCDK
{
    public class CSalClass
    {
        //**MEMBER VARIABLES
        private string m_className = String.Empty;
        /// <summary>
        /// Stays null until the first AddDerivedFrom call. Save tests for null, not for an empty
        /// list, to decide whether the Derived From heading gets child lines.
        /// </summary>
        List<string> m_baseClasses = null;
        /// <summary>
        /// Also created on first use. Null means no instance variables were added and makes Save
        /// write the childless "-" form of the heading.
        /// </summary>
        List<CSalVariable> m_localVars = null;
        /// <summary>
        /// Allocated up front, so Save tests Count here rather than null.
        /// </summary>
        List<CSalFunction> m_Functions = new List<CSalFunction>();
        string m_classDescription = String.Empty;

        //**INTERFACE (Puplic) METHODS******************************************
        public void AddDescription(string description)
        {
            // A later call replaces the earlier text. A null value is written as an empty
            // description because string concatenation treats null as empty.
            m_classDescription = description;
        }
        public CSalClass(string className)
        {
            m_className = className;
        }
        public void AddFunction(CSalFunction salFunc)
        {
            try
            {
                m_Functions.Add(salFunc);
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error adding function to list for class " + m_className + ".");
                cse.SourceClass = "CSalClass";
                cse.SourceFcn = "AddFunctions";
                throw cse;
            }
        }
        public void AddLocalVariable(CSalVariable var)
        {
            try
            {
                if (m_localVars == null)
                {
                    m_localVars = new List<CSalVariable>();
                }

                m_localVars.Add(var);
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error adding local variable to list for class " + m_className + ".");
                cse.SourceClass = "CSalClass";
                cse.SourceFcn = "AddLocalVariable";
                throw cse;
            }
        }
        public void AddDerivedFrom(string baseClass)
        {
            try
            {
                if (m_baseClasses == null)
                {
                    m_baseClasses = new List<string>();
                }

                m_baseClasses.Add(baseClass);
            }
            catch (System.Exception e)
            {
                CSalException cse = new CSalException(e, "Error adding base class to list for class " + m_className + ".");
                cse.SourceClass = "CSalClass";
                cse.SourceFcn = "AddDerivedFrom";
                throw cse;
            }
        }
        /// <summary>
        /// Writes the class block starting at level. Since level is passed by value, the increments
        /// below change only this call's copy. A heading ending in "+" is followed by deeper child
        /// lines, and "-" marks a heading with none. Example with level 3: the class line is at 3;
        /// the Description, Derived From, Class Variables, Instance Variables and Functions
        /// headings are at 4; each base class is at 5; each function is at 5.
        /// </summary>
        internal void Save(StreamWriter writer, long level)
        {
            try
            {
                //**File Heading
                writer.WriteLine(".head " + level.ToString() + " +  Functional Class: " + m_className);
                level++;
                if (m_classDescription == String.Empty)
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Description:");
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Description:  " + m_classDescription);
                }
              
                //**Derived From
                if (m_baseClasses != null)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Derived From");
                    // Base class lines go one level deeper, and level is restored afterwards so
                    // the following headings stay siblings of Derived From.
                    level++;
                    foreach (string s in m_baseClasses)
                    {
                        writer.WriteLine(".head " + level.ToString() + " -  Class: " + s);
                    }
                    level--;
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Derived From");
                }

                //**Class Variables
                writer.WriteLine(".head " + level.ToString() + " -  Class Variables");

                //**Instance Variables
                if (m_localVars != null)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Instance Variables");
                    foreach (CSalVariable var in m_localVars)
                    {
                        // Each variable is given the same level as the Instance Variables heading,
                        // for example 4 when the class line is at 3.
                        var.Save(writer, level);
                    }
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Instance Variables");
                }


                //**Functions
                //**Don't write a section if no functions to save
                if (m_Functions.Count > 0)
                {
                    writer.WriteLine(".head " + level.ToString() + " +  Functions");
                    // No matching decrement follows, because Functions is the last section this
                    // method writes.
                    level++;
                    foreach (CSalFunction func in m_Functions)
                    {
                        // Member functions are saved with false here, while CSalFile passes true
                        // when saving global functions.
                        func.Save(writer, level, false);
                    }
                }
                else
                {
                    writer.WriteLine(".head " + level.ToString() + " -  Functions");
                }
            }
            catch (System.Exception e)
            {
                // Rethrowing a CSalException from a variable or function save keeps its
                // SourceClass and SourceFcn instead of wrapping it a second time.
                if (e is CSalException)
                {
                    throw e;

                }
                else
                {
                    CSalException cse = new CSalException(e, "Error writing class " + m_className + " to .apl file.");
                    cse.SourceClass = "CSalClass";
                    cse.SourceFcn = "Save";
                    throw cse;
                }
            }
        }
    }
}
