/*
 * Empty marker attribute that carries no data and sets no usage restrictions.
 */
using System;

public class UseOrganizationIdAttribute : Attribute
{
}
